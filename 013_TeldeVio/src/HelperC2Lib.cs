/*
 * Static helpers for the rest of the program. Mutable public static fields hold shared flags,
 * paths and measurement limits. The methods are stateless utilities: bit reversal and bit-field
 * extraction, decoding 5-bit line symbols into 4-bit values, engineering-prefix formatting of
 * voltages and times, and estimating a waveform's low and high levels from a smoothed histogram.
 * FormatVolt and FormatTime remove the sign, pass the magnitude to FormatNumber, which scales it
 * through ConvertToBaseUnits, and then add the sign and unit back. GetBitValuefromPayload collects
 * a bit field most-significant bit first and hands it to ConvertBintoInt. Many methods catch
 * exceptions, log them through the host and return a default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using AppFrameWork;
using System.Globalization;
using System.Windows.Forms;

namespace TeldeVio
{
    /// <summary>
    /// Holds no instance state. Every field is public static except m_Host and the bin count, so
    /// any code can change a setting at run time and every caller sees the change.
    /// </summary>
    public static class HelperC2Lib
    {
        /// <summary>
        /// Seconds per timestamp unit. A count of 300 multiplied by it gives 3.0E-06 s, that is 3
        /// µs.
        /// </summary>
        public static double TimeStampMultiplier = 0.00000001;    //10 nanoseconds
        public static bool VI_FileLoaded = false;
        public static bool VI_DeviceLoaded = false;
        public static bool UpdateSnkCap = false;

        public static string AppName = "USB-PD Compliance Test Solution";

        public static string DirSignalPath = "";
        public static string DirDebugFilePath = "";

        public static int EYE_DIAG_WIDTH = 600;
        public static int EYE_DIAG_HEIGHT = 400;

        public static int VOLT_MultInt_mV = 50;
        public static int CURR_MultInt_mA = 10;
        public static int POWER_MultInt_mW = 250;
        public static bool UpdateBISTResult = false;
        public static int BISTPktIndex=-1;        // indicate index of packet with BIST payload.  If BISTPktIndex is equal to -1, it means NO BIST packet
        public static double Limit_InterFrameGap_Min = 0.000025;        // 25 us
        /// <summary>
        /// Evaluates to 270000 bps; the maximum on the next line evaluates to 330000 bps.
        /// </summary>
        public static double Limit_BR_Min = 300000 * 0.9;               // 300000 bps +/- 10%
        public static double Limit_BR_Max = 300000 * 1.1;               // 300000 bps +/- 10%
        public static double Limit_UI_Min = 3.03E-06;                   // 3.03 us
        public static double Limit_UI_Max = 3.7E-06;                    // 3.7 us
        public static double Limit_RiseFallTime_Min = 0.0000003;        // 300 ns minimum
        public static double Limit_Volt_Swing_Min = 1.05;               // 1.05 V
        public static double Limit_Volt_Swing_Max = 1.2;                // 1.2 V
        public static double Limit_pBitRate_Max = 0.25;       // 25% of bit rate


        public static string ED_SelPkt_Filename_FULL = "";
        public static string ED_SelPkt_Filename_ONE = "";
        public static string ED_SelPkt_Filename_ZERO = "";

        public static string FILEAPTH_ProdCap = "";
        public static string XML_FILE_PATH_COMMON = "";
        public static string XML_FILE_PATH_CABLE = "";
        public static bool Val_Cable = false;

        public static bool IsFirstRun = true;
        public static bool IsReportSave = true;

        public static int RpAssetion = 0;

        public static string NoiseIDN = "";
        public static string NoiseVersion = "";

        public static double IrDropImp = 0;

        public static string PC_TID="";
        public static string PC_VID="";
        public static string PC_PID="";

        public static double NOISE_REF_VOLT = -0.05;
        public static double NOISE_REF_VOLT_Gen1_NG2 = 0.24;
        public static double NOISE_REF_VOLT_Gen1_NG3 = -0.36;


        /// <summary>
        /// Resolved on every access, so it returns whatever FWAppObj.FWHost holds at call time.
        /// ReverseNumber, FormatNumber and CalculateVHighVLow log through it; the other methods
        /// read FWAppObj.FWHost directly.
        /// </summary>
        private static AppFrameWork.Host m_Host { get { return FWAppObj.FWHost; } }

        /// <summary>
        /// Bin count for CalculateVHighVLow's histogram. The bin width there divides by the literal
        /// 256, so changing this constant without that literal would make the bins and the width
        /// disagree.
        /// </summary>
        private const int NUMBER_OF_HISTOGRAM_BINS = 256;
        /// <summary>
        /// FormatNumber derives its fixed string offsets from this value (index = NO_DECIMAL_DIGITS
        /// + 5). Its positional edits assume the mantissa keeps at least two decimals.
        /// </summary>
        public static int NO_DECIMAL_DIGITS = 8;

        /// <summary>
        /// Mirrors the low iNoOfBits bits: bit i of the input lands at bit iNoOfBits-1-i of the
        /// result, and input bits at or above iNoOfBits are dropped. For example, 0b00011 with 5
        /// bits gives 0b11000 (0x18). Zero or negative iNoOfBits returns 0.
        /// </summary>
        public static uint ReverseNumber(uint iInput, int iNoOfBits)
        {
            uint iRetVal = 0;
            try
            {

                int ibReplPos = iNoOfBits - 1; //iNoofbits = noofsymbols*bits
                for (int i = 0; i < iNoOfBits; i++)
                {
                    // Shift binds tighter than &, so this reads (iInput >> i) & 1, the single bit
                    // at position i.
                    uint uiTemp = (iInput >> i & 1);
                    iRetVal = (iRetVal | (uiTemp << ibReplPos));
                    ibReplPos--;
                }


            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.OnlyLog, "ModuleHelper : ReverseNumber() : ", ex);

            }
            return (iRetVal);

        }
        /// <summary>
        /// Scales a value from the given prefixed unit to the base unit. For example, 3.3 with
        /// Units.Milli gives 0.0033 and 2 with Units.Kilo gives 2000. Any other enum member, such
        /// as Units.Empty, falls to the default and comes back unchanged.
        /// </summary>
        public static double ConvertToBaseUnits(double value, Units inUnits)
        {
            double dNewValue = 0.0;

            switch (inUnits)
            {

                case Units.Giga:
                    dNewValue = value * (1.0E9);
                    break;
                case Units.Mega:
                    dNewValue = value * (1.0E6);
                    break;
                case Units.Kilo:
                    dNewValue = value * (1.0E3);
                    break;
                case Units.Unit:
                    dNewValue = value * (1.0);
                    break;
                case Units.Milli:
                    dNewValue = value * (1.0E-3);
                    break;
                case Units.Micro:
                    dNewValue = value * (1.0E-6);
                    break;
                case Units.Nano:
                    dNewValue = value * (1.0E-9);
                    break;
                case Units.Pico:
                    dNewValue = value * (1.0E-12);
                    break;
                case Units.Fempto:
                    dNewValue = value * (1.0E-15);
                    break;
                default:
                    dNewValue = value;
                    break;
            }


            return dNewValue;

        }

        /// <summary>
        /// Formats the magnitude through FormatNumber, appends "V" and prefixes "-" for negative
        /// input; the flag named isPositive is true exactly when the input was negative. For
        /// example, -0.0123 with Units.Unit gives "-12.3000000 mV". If FormatNumber returns an
        /// empty string, the result is only "V" or "-V".
        /// </summary>
        public static string FormatVolt(double value, Units inUnits)
        {
            bool isPositive = false;
            if (value < (double)0)
            {
                isPositive = true;
                // The sign is removed because FormatNumber's fixed character offsets only fit a
                // string without a leading minus.
                value *= -1.0f;
            }

            string strNewValue = FormatNumber(value, inUnits);
            if (isPositive)
            {
                strNewValue = "-" + strNewValue + "V";
            }
            else
            {
                strNewValue += "V";
            }
            return strNewValue;
        }

        /// <summary>
        /// Same sign handling as FormatVolt with "S" appended. For example, 2.5E-06 with Units.Unit
        /// gives "2.50000000 µS".
        /// </summary>
        public static string FormatTime(double value, Units inUnits)
        {
            bool isPositive = false;
            if (value < (double)0)
            {
                isPositive = true;
                value *= -1.0f;
            }

            string strNewValue = FormatNumber(value, inUnits);
            if (isPositive)
            {
                strNewValue = "-" + strNewValue + "S";
            }
            else
            {
                strNewValue += "S";
            }
            return strNewValue;
        }

        /// <summary>
        /// Builds an engineering-notation string by editing scientific notation at fixed offsets.
        /// With 8 decimals the format "0.00000000E+0" gives strings like "1.23456789E+4". The 'E'
        /// sits at index-3, the exponent sign at index-2 and the exponent digits from index-1 on.
        /// The exponent picks both the decimal point position and the prefix. For example,
        /// 1.23456789E+4 becomes "12.3456789 K" and 1.23456789E-1 becomes "123.456789 m". Callers
        /// must pass non-negative values; FormatVolt and FormatTime do that.
        /// </summary>
        public static string FormatNumber(double value, Units inUnits)
        {
            string strNewValue = "";
            try
            {
                double newVal = value;

                // Units.Unit and Units.Empty skip scaling; ConvertToBaseUnits would return the
                // same value for them anyway.
                if ((inUnits != Units.Unit) && (inUnits != Units.Empty))
                {
                    newVal = ConvertToBaseUnits(value, inUnits);
                }

                string strDec = "";
                // Padding an empty string yields exactly NO_DECIMAL_DIGITS zeros, one per mantissa
                // decimal.
                strDec = strDec.PadRight(NO_DECIMAL_DIGITS, '0');

                // The current culture supplies the decimal separator, and the edits below assume
                // it is a single character at index 1.
                strNewValue = newVal.ToString("0." + strDec + "E+0");
                // With eight decimals index is 13, the length of a result with a one-digit
                // exponent. A two-digit exponent only makes the string one character longer, so
                // all offsets still hold.
                int index = NO_DECIMAL_DIGITS + 5;

                // A shorter result cannot contain the expected mantissa and exponent (the NaN
                // symbol, for example), so the method logs and returns an empty string.
                if (strNewValue.Length < index)
                {
                    m_Host.WriteToDebugLogger(DebugModeType.OnlyLog, "Invalid value passed : " + value.ToString() + ", Modified : " + strNewValue);
                    return "";
                }
                int iPower = 0;
                // Only the exponent digits are parsed, not their sign, so iPower is the magnitude
                // and the sign character picks the switch. For example, E-12 yields 12 and uses
                // the negative table.
                if (!Int32.TryParse(strNewValue.Substring(index - 1), out iPower))
                {
                    m_Host.WriteToDebugLogger(DebugModeType.OnlyLog, "Invalid exponential power : " + strNewValue);
                    return "";
                }
                StringBuilder sb = new StringBuilder(strNewValue);
                // Positive exponents: 0 to 2 get no prefix, 3 to 5 get K, 6 to 8 get M and 9 to 11
                // get G. The exponent modulo 3 decides how many digits move left of the point.
                // Exponents above 11 match no case, so the raw scientific string is returned.
                if (strNewValue[index - 2] == '+')
                {
                    switch (iPower)
                    {
                        // Exponent 0, including a zero value (formatted as 0.00000000E+0), only
                        // cuts the E suffix.
                        case 0:
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            strNewValue = sb.ToString();
                            break;

                        case 1:
                            // Deleting the point at index 1 and reinserting it at index 2 moves
                            // one more digit in front of it (1.23456789 becomes 12.3456789);
                            // inserting at 3 gives 123.456789. The length is unchanged, so cutting
                            // from index-3 still removes exactly the exponent part.
                            sb.Remove(1, 1);
                            sb.Insert(2, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            strNewValue = sb.ToString();
                            break;

                        case 2:
                            sb.Remove(1, 1);
                            sb.Insert(3, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            strNewValue = sb.ToString();
                            break;

                        case 3:
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            // Exponent 3 keeps the point in place and only appends the prefix, so
                            // 1.5E+3 becomes "1.50000000 K".
                            sb.Append(" K");
                            strNewValue = sb.ToString();
                            break;

                        case 4:
                            sb.Remove(1, 1);
                            sb.Insert(2, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" K");
                            strNewValue = sb.ToString();
                            break;

                        case 5:
                            sb.Remove(1, 1);
                            sb.Insert(3, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" K");
                            strNewValue = sb.ToString();

                            break;

                        case 6:

                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" M");
                            strNewValue = sb.ToString();


                            break;

                        case 7:
                            sb.Remove(1, 1);
                            sb.Insert(2, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" M");
                            strNewValue = sb.ToString();

                            break;

                        case 8:
                            sb.Remove(1, 1);
                            sb.Insert(3, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" M");
                            strNewValue = sb.ToString();

                            break;

                        case 9:
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" G");
                            strNewValue = sb.ToString();

                            break;

                        case 10:
                            sb.Remove(1, 1);
                            sb.Insert(2, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" G");
                            strNewValue = sb.ToString();

                            break;

                        case 11:
                            sb.Remove(1, 1);
                            sb.Insert(3, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" G");
                            strNewValue = sb.ToString();

                            break;
                    }
                }
                else
                {
                    // Negative exponents run the other way: -1 needs three integer digits with m,
                    // -2 needs two and -3 needs one. The same pattern repeats for µ, n, p and f.
                    // Exponents below -15 match no case and the scientific string is returned
                    // unchanged.
                    switch (iPower)
                    {
                        case 0:
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            strNewValue = sb.ToString();
                            break;

                        case 1:
                            sb.Remove(1, 1);
                            sb.Insert(3, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" m");
                            strNewValue = sb.ToString();
                            break;

                        // 4.56000000E-2, that is 0.0456, becomes "45.6000000 m".
                        case 2:
                            sb.Remove(1, 1);
                            sb.Insert(2, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" m");
                            strNewValue = sb.ToString();
                            break;

                        case 3:
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" m");
                            strNewValue = sb.ToString();
                            break;

                        // 1.50000000E-4 becomes "150.000000 µ", with the point moved two places
                        // right.
                        case 4:
                            sb.Remove(1, 1);
                            sb.Insert(3, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" µ");
                            strNewValue = sb.ToString();
                            break;

                        case 5:
                            sb.Remove(1, 1);
                            sb.Insert(2, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" µ");
                            strNewValue = sb.ToString();
                            break;

                        case 6:

                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" µ");
                            strNewValue = sb.ToString();


                            break;

                        case 7:
                            sb.Remove(1, 1);
                            sb.Insert(3, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" n");
                            strNewValue = sb.ToString();

                            break;

                        case 8:
                            sb.Remove(1, 1);
                            sb.Insert(2, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" n");
                            strNewValue = sb.ToString();

                            break;

                        case 9:
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" n");
                            strNewValue = sb.ToString();

                            break;

                        case 10:
                            sb.Remove(1, 1);
                            sb.Insert(3, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" p");
                            strNewValue = sb.ToString();

                            break;

                        case 11:
                            sb.Remove(1, 1);
                            sb.Insert(2, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" p");
                            strNewValue = sb.ToString();

                            break;

                        case 12:
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" p");
                            strNewValue = sb.ToString();

                            break;

                        case 13:
                            sb.Remove(1, 1);
                            sb.Insert(3, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" f");
                            strNewValue = sb.ToString();

                            break;

                        case 14:
                            sb.Remove(1, 1);
                            sb.Insert(2, '.');
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" f");
                            strNewValue = sb.ToString();

                            break;

                        case 15:
                            sb.Remove(index - 3, strNewValue.Length - (index - 3));
                            sb.Append(" f");
                            strNewValue = sb.ToString();

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, the method returns whatever strNewValue held when the exception
                // hit, which may be the unedited scientific string.
                m_Host.WriteToDebugLogger(DebugModeType.OnlyLog, "ModuleHelper : FormatNumber() : ", ex);

            }
            return strNewValue;

        }
        /// <summary>
        /// Renders an integer with a base prefix: 255 gives "0xFF" for Hex, "b11111111" for Binary
        /// and "O377" for Octal. Negative values appear in two's complement for those three formats
        /// (-1 gives "0xFFFFFFFF"). Any unlisted NumberFormat keeps the decimal string set up
        /// front.
        /// </summary>
        public static string ConvertFormat(NumberFormat fmt, int val)
        {
            // Starting from the decimal string means the result is still a number if a branch
            // throws or the format is unrecognised.
            string decodeddata = val.ToString();
            try
            {
                if (fmt == NumberFormat.Hex)
                {
                    decodeddata = "0x" + string.Format("{0:X}", val);
                }
                else if (fmt == NumberFormat.Decimal)
                {
                    decodeddata = val.ToString();
                }
                else if (fmt == NumberFormat.Binary)
                {
                    decodeddata = "b" + System.Convert.ToString(val, 2);
                }
                else if (fmt == NumberFormat.Octal)
                {
                    decodeddata = "O" + System.Convert.ToString(val, 8);
                }
                else if (fmt == NumberFormat.Ascii)
                {
                    // Codes 0 to 32 have no visible glyph (32 is the space), so they get
                    // control-character names. Negative values also land here and reach the
                    // default "NA".
                    if (val < 33)
                    {
                        switch (val)
                        {
                            case 0://NUL
                                decodeddata = "NUL";
                                break;
                            case 1://SOH
                                decodeddata = "SOH";
                                break;
                            case 2://STX
                                decodeddata = "STX";

                                break;
                            case 3://ETX
                                decodeddata = "ETX";

                                break;
                            case 4://EOT
                                decodeddata = "EOT";

                                break;
                            case 5://ENQ
                                decodeddata = "ENQ";

                                break;
                            case 6://ACK
                                decodeddata = "ACK";

                                break;
                            case 7://BEL
                                decodeddata = "BEL";

                                break;
                            case 8://BS
                                decodeddata = "BS";

                                break;
                            case 9://TAB
                                decodeddata = "TAB";

                                break;
                            case 10://LF
                                decodeddata = "LF";

                                break;
                            case 11://VT
                                decodeddata = "VT";

                                break;
                            case 12://FF
                                decodeddata = "FF";

                                break;
                            case 13://CR
                                decodeddata = "CR";

                                break;
                            case 14://SO
                                decodeddata = "SO";

                                break;
                            case 15://SI
                                decodeddata = "SI";

                                break;
                            case 16://DLE
                                decodeddata = "DLE";

                                break;
                            case 17://DC1
                                decodeddata = "DC1";

                                break;
                            case 18://DC2
                                decodeddata = "DC2";

                                break;
                            case 19://DC3
                                decodeddata = "DC3";

                                break;
                            case 20://DC4
                                decodeddata = "DC4";

                                break;
                            case 21://NAK
                                decodeddata = "NAK";

                                break;
                            case 22://SYN
                                decodeddata = "SYN";

                                break;
                            case 23://ETB
                                decodeddata = "ETB";

                                break;
                            case 24://CAN
                                decodeddata = "CAN";

                                break;
                            case 25://EM
                                decodeddata = "EM";

                                break;
                            case 26://SUB
                                decodeddata = "SUB";

                                break;
                            case 27://ESC
                                decodeddata = "ESC";

                                break;
                            case 28://FS
                                decodeddata = "FS";

                                break;
                            case 29://GS
                                decodeddata = "GS";

                                break;
                            case 30://RS
                                decodeddata = "RS";

                                break;
                            case 31://US
                                decodeddata = "US";

                                break;
                            case 32://Space
                                decodeddata = "(space)";

                                break;
                            default:
                                decodeddata = "NA";
                                break;
                        }
                    }
                    else
                    {
                        // Printable and higher codes are shown as the character with a space on
                        // each side, so 65 gives " A ". Values above 0xFFFF make Convert.ToChar
                        // throw, and the catch leaves the decimal string in place.
                        decodeddata = " " + System.Convert.ToChar(val) + " ";
                    }
                }

            }
            catch (Exception ex)
            {

            }
            return decodeddata;


        }
        /// <summary>
        /// Maps one 5-bit symbol to a 4-bit value and classifies it through symbType. The sixteen
        /// data codes return 0x0 to 0xF with D_CODE. The six K-codes return their own 5-bit value
        /// unchanged with K_CODE, so callers must check symbType before treating the result as
        /// data. Every other input returns 0 with ERROR. For example, 0x09 gives 0x1 with D_CODE,
        /// and 0x18 gives 0x18 with K_CODE.
        /// </summary>
        public static uint Decode5b4b(int i5BitValue, out PDSymbType symbType)
        {
            //this should be create as a shared function and will be accessed by both main class and PeakDetect class

            uint u4BitValue = 0;
            symbType = PDSymbType.D_CODE;   //default assign
            switch (i5BitValue)
            {
                // data codes
                case 0x1E: u4BitValue = 0x00; break;   //11110
                case 0x09: u4BitValue = 0x01; break;   //01001
                case 0x14: u4BitValue = 0x02; break;   //10100
                case 0x15: u4BitValue = 0x03; break;   //10101
                case 0x0A: u4BitValue = 0x04; break;   //01010
                case 0x0B: u4BitValue = 0x05; break;   //01011
                case 0x0E: u4BitValue = 0x06; break;   //01110
                case 0x0F: u4BitValue = 0x07; break;   //01111
                case 0x12: u4BitValue = 0x08; break;   //10010
                case 0x13: u4BitValue = 0x09; break;   //10011
                case 0x16: u4BitValue = 0x0A; break;   //10110
                case 0x17: u4BitValue = 0x0B; break;   //10111
                case 0x1A: u4BitValue = 0x0C; break;   //11010
                case 0x1B: u4BitValue = 0x0D; break;   //11011
                case 0x1C: u4BitValue = 0x0E; break;   //11100
                case 0x1D: u4BitValue = 0x0F; break;   //11101

                // K-codes
                case 0x18: symbType = PDSymbType.K_CODE; u4BitValue = 0x18; break;   //11000
                case 0x11: symbType = PDSymbType.K_CODE; u4BitValue = 0x11; break;   //10001
                case 0x07: symbType = PDSymbType.K_CODE; u4BitValue = 0x07; break;   //00111
                case 0x19: symbType = PDSymbType.K_CODE; u4BitValue = 0x19; break;   //11001
                case 0x0D: symbType = PDSymbType.K_CODE; u4BitValue = 0x0D; break;   //01101
                case 0x06: symbType = PDSymbType.K_CODE; u4BitValue = 0x06; break;   //00110

                // invalid codes
                default: symbType = PDSymbType.ERROR; u4BitValue = 0x00; break;
            }

            return u4BitValue;
        }

        /***********************************************
         * Function: ConvertBintoInt
         * Input: (int)Array, contains bit information
         *        for example: bindata {0,1,1,1,0}, 
         *                      where bindata[0]=0, bindata[1]=1
         * Output: converted int value. For example: 
         *         {0,1,1,1,0}---> returns 0x0E
         * ***********************************************/
        public static int ConvertBintoInt(int[] bindata)
        {
            int retconv = 0;
            // An empty array returns 0. Elements other than 0 and 1 are multiplied in as given, so
            // {2,0} gives 4.
            for (int i = 0; i < bindata.Length; i++)
            {
                int y = bindata.Length - i - 1;
                retconv += (int)(bindata[i] * Math.Pow(2, y));
            }
            return retconv;
        }

        /******************************************************
         * Function: GetBitValuefromPayload()
         * Input: stopindex, startindex, of PDO relative position
         *        pdodata, uint
         * Output: (int) value of the bits from stopindex down to startindex
         * ***************************************************/
        public static int GetBitValuefromPayload(int stopindex, int startindex, uint pdodata)
        {
            int valsolved = 0;
            int t = 0;
            // The array holds stopindex-startindex+1 bits, so stopindex must be at least
            // startindex. A negative length makes the allocation throw, and nothing in this method
            // catches it.
            int[] valextract = new int[stopindex - startindex + 1];

            // Walking down from stopindex stores the highest bit first, the order ConvertBintoInt
            // expects. For example, pdodata 0x00000F00 with stopindex 11 and startindex 8 collects
            // {1,1,1,1} and returns 15.
            for (int i = stopindex; i >= startindex; --i)
            {
                valextract[t] = (int)(pdodata >> i) & 0x01;
                t += 1;
            }
            valsolved = ConvertBintoInt(valextract);
            return valsolved;
        }
        /// <summary>
        /// bitpos is meaningful from 0 to 31. C# masks a uint shift count to its low five bits, so
        /// bitpos 32 reads bit 0 again.
        /// </summary>
        public static bool GetBit(int bitpos, uint pdodata)
        {
            bool ret = false;
            int bitval = (int)(pdodata >> bitpos) & 0x01;
            if (bitval == 1)
                ret = true;
            return ret;
        }
        /// <summary>
        /// Same extraction as GetBit, but returns the bit as the integer 0 or 1.
        /// </summary>
        public static int GetBitVal(int bitpos, uint pdodata)
        {
            int bitval = (int)(pdodata >> bitpos) & 0x01;
            return bitval;
        }
        /// <summary>
        /// Maps codes 0 to 5 to a role name; negative values and anything above 5 give "Unknown".
        /// </summary>
        public static string GetDeviceType(int iDevID)
        {
            string strDev = "Unknown";
            switch (iDevID)
            {
                case 0:
                    strDev = "Consumer Only"; break;
                case 1:
                    strDev = "Consumer/Provider"; break;
                case 2:
                    strDev = "Provider/Consumer"; break;
                case 3:
                    strDev = "Provider Only"; break;
                case 4:
                    strDev = "Dual Role Port"; break;
                case 5:
                    strDev = "Cable"; break;
                default: strDev = "Unknown"; break;
            }
            return strDev;
        }

        /// <summary>
        /// Parses text starting with 0x or 0X as hexadecimal and anything else as unsigned decimal;
        /// a failed parse returns 0 because TryParse sets the output to 0. The uint is cast to int,
        /// so "0xFFFFFFFF" returns -1 and anything above 0x7FFFFFFF comes back negative. A null
        /// string throws inside the try, is logged, and also yields 0.
        /// </summary>
        public static int GetValueFromHex(string str)
        {
            uint ui = 0;
            try
            {
                if (str.Trim().ToUpper().StartsWith("0X"))
                {
                    str = str.Remove(0, 2);
                    if (UInt32.TryParse(str, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ui))
                    {
                    }
                }
                else
                {
                    // Without a prefix the text is parsed as decimal in the current culture, so
                    // "-5" or bare hex digits such as "FF" fail and yield 0.
                    if (UInt32.TryParse(str, out ui))
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "USBPD : ModuleHelper : GetValueFromHex() -> ", ex);
            }
            return ((int)ui);
        }

        /// <summary>
        /// Estimates the low and high levels of samples stIndex through spIndex-1, read through
        /// GetSafeData, by histogramming them between dMinVolt and dMaxVolt. The outputs are preset
        /// to dMinVolt and dMaxVolt, so after an exception the caller gets those bounds and a false
        /// return; otherwise the method returns true.
        /// </summary>
        public static bool CalculateVHighVLow(ISignal m_Signal, long stIndex, long spIndex, double dMinVolt, double dMaxVolt, out double dLowLevel, out double dHighLevel)
        {
            bool boolSuccess = true;

            dHighLevel = dMaxVolt;
            dLowLevel = dMinVolt;
            try
            {

                long[] preesult = new long[NUMBER_OF_HISTOGRAM_BINS];
                long[] smooothhistogram = new long[NUMBER_OF_HISTOGRAM_BINS];
                double clearvolatage = dMinVolt;
                double ddVhigh = dMaxVolt;
                // Bin width. With dMinVolt 0 and dMaxVolt 2.56 each bin spans 0.01 V, so a sample
                // of 1.234 V lands in bin 123.
                double ddVoltsperdiv = ((double)ddVhigh - clearvolatage) / 256;
                long i;

                int iBinNumber;
                for (i = stIndex; i < spIndex; i++)
                {
                    iBinNumber = (int)(((double)m_Signal.GetSafeData(i) - clearvolatage) / ddVoltsperdiv);

                    // Samples at or above dMaxVolt, or at least one bin below dMinVolt, fall
                    // outside 0..255 and are skipped. The cast truncates toward zero, so a value
                    // less than one bin below dMinVolt still counts in bin 0.
                    if (iBinNumber >= 0 && iBinNumber < NUMBER_OF_HISTOGRAM_BINS)
                    {
                        preesult[iBinNumber]++;
                        smooothhistogram[iBinNumber] = 0;
                    }

                }

                // Smoothing only looks upward. Bin j keeps full weight and adds up to nine
                // following bins, weighted 0.5, 0.45 and so on down to 0.1, and the sum is divided
                // by 2.75. A lone count of 100 in bin 50 gives 36 to bin 50 and 18 to bin 49
                // (100*0.5/2.75). Bins near the top have fewer neighbours, and bin 255 is never
                // counted as a neighbour.
                for (int j = 0; j < NUMBER_OF_HISTOGRAM_BINS; j++)
                {

                    int histgramvolts = j + 10;
                    if (histgramvolts >= NUMBER_OF_HISTOGRAM_BINS)
                        histgramvolts = NUMBER_OF_HISTOGRAM_BINS - 1;

                    double result = 0.5, smoothsourse = preesult[j];

                    for (int t = j + 1; t < histgramvolts; t++, result = result - 0.05)
                    {
                        smoothsourse = smoothsourse + preesult[t] * result;
                    }

                    smooothhistogram[j] = (long)(smoothsourse / 2.75);
                }

                int maxhist = 0, maxhistoindx = 0;
                // The peak is the first bin with the largest smoothed count. If every bin is zero,
                // maxhist stays 0 and so does the peak index.
                for (int j = 0; j < NUMBER_OF_HISTOGRAM_BINS; j++)
                {
                    if (smooothhistogram[j] > maxhist)
                    {
                        maxhist = (int)(smooothhistogram[j]);
                        maxhistoindx = j;
                    }
                }

                int priSecHistindx = 0;

                // Walks up from the peak to the first bin under a tenth of the peak, using integer
                // division (a peak of 95 gives a threshold of 9). If no bin qualifies, the index
                // stays 0 and the upward search below starts at bin 1.
                for (int j = maxhistoindx; j < NUMBER_OF_HISTOGRAM_BINS; j++)
                {
                    if (smooothhistogram[j] < maxhist / 10)
                    {
                        priSecHistindx = j;
                        break;
                    }
                }

                int secondarychane = 0, sechitindxposcit = 0;
                double secvalue = 0;
                int priValue = 0;
                // secondarychane first serves as a running maximum seeded with the 10% threshold.
                // sechitindxposcit ends as the tallest bin past the dip that exceeds the
                // threshold, or 0 if none does.
                secondarychane = maxhist / 10;
                for (int j = priSecHistindx + 1; j < NUMBER_OF_HISTOGRAM_BINS; j++)
                {
                    if (smooothhistogram[j] > secondarychane)
                    {
                        secondarychane = (int)(smooothhistogram[j]);
                        sechitindxposcit = j;
                    }
                }

                //find minhist to jump 
                for (int j = maxhistoindx; j >= 0; j--)
                {
                    // Mirror of the upward walk: priValue becomes the first bin at or below the
                    // peak that drops under a tenth of it, or stays 0 if none does.
                    if (smooothhistogram[j] < maxhist / 10)
                    {
                        priValue = j;
                        break;
                    }
                }
                secvalue = maxhist / 10;
                // secondarychane is reused as an index here, seeded with priValue. The downward
                // search replaces it with the tallest bin at or below priValue above the
                // threshold; if none qualifies it keeps priValue, which may be 0.
                secondarychane = (int)(priValue);
                for (int j = priValue; j >= 0; j--)
                {
                    if (smooothhistogram[j] > secvalue)
                    {
                        secvalue = smooothhistogram[j];
                        secondarychane = j;
                    }
                }

                // A zero index on either side sends the code to this branch. It takes the tallest
                // bin of the lower half (0..127) as the low level and of the upper half (128..255)
                // as the high level; maxvalue holds the lower-half index and minvalue the
                // upper-half index. The running maxima start at Int32.MinValue, so an all-zero
                // half still yields its first bin.
                if (secondarychane == 0 || sechitindxposcit == 0)
                {
                    //if one of them is zero means, data line is at one state
                    int maxposcit = Int32.MinValue, minposcit = Int32.MinValue;
                    int maxvalue = 0, minvalue = 0;

                    for (int j = 0; j < 1 * NUMBER_OF_HISTOGRAM_BINS / 2; j++)
                    {
                        if (maxposcit < smooothhistogram[j])
                        {
                            maxposcit = (int)(smooothhistogram[j]);
                            maxvalue = j;
                        }
                    }

                    for (int j = 1 * NUMBER_OF_HISTOGRAM_BINS / 2; j < NUMBER_OF_HISTOGRAM_BINS; j++)
                    {
                        if (minposcit < smooothhistogram[j])
                        {
                            minposcit = (int)(smooothhistogram[j]);
                            minvalue = j;
                        }
                    }
                    dLowLevel = ((double)maxvalue * ddVoltsperdiv) + clearvolatage;
                    dHighLevel = ((double)minvalue * ddVoltsperdiv) + clearvolatage;
                }
                else
                {
                    int maxposcit, minposcit;

                    // Pairs the main peak with whichever secondary lies farther away. If the lower
                    // secondary is nearer, the main peak is the low level and the upper secondary
                    // the high level; otherwise the main peak is high and the lower secondary low.
                    // For example, a peak at 40, lower at 10 and upper at 200 gives 30 < 160, so
                    // high is bin 200 and low is bin 40.
                    if ((maxhistoindx - secondarychane) < (sechitindxposcit - maxhistoindx))
                    {
                        maxposcit = sechitindxposcit;
                        minposcit = maxhistoindx;
                    }
                    else
                    {
                        maxposcit = maxhistoindx;
                        minposcit = secondarychane;
                    }
                    // A level is the lower edge of its bin: with dMinVolt 0 and 0.01 V bins, bin
                    // 200 gives 2.00 V.
                    dHighLevel = ((double)maxposcit * ddVoltsperdiv) + clearvolatage;
                    dLowLevel = ((double)minposcit * ddVoltsperdiv) + clearvolatage;
                }
            }
            catch (Exception ex)
            {
                boolSuccess = false;
                m_Host.WriteToDebugLogger(DebugModeType.Log, "USB-PD : ModuleHelper: CalculateVHighVLow() -> ", ex);
            }
            return boolSuccess;
        }

        public static void LogMemoryUsage(string strMsg)
        {
        }

        /// <summary>
        /// The flag is passed as StreamWriter's append argument, so the default true adds a line to
        /// the existing file and false truncates it first. The path is built by plain
        /// concatenation, so AppDataFolder must already end with a separator.
        /// </summary>
        public static void MemoryUsageInfo(string str, bool overWrite = true)
        {
            try
            {
                StreamWriter swLog = new StreamWriter(FWAppObj.FWHost.AppDataFolder + @"LogFiles\Logger2.log", overWrite);
                swLog.WriteLine(str);
                swLog.Close();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "USBPD : ModuleHelper : LogMemoryUsage() -> ", ex);
            }
        }

        /// <summary>
        /// Call first with append false to recreate the CSV with its header row (four counter
        /// columns and eight channel columns), then with append true for each record. The header
        /// call never reads debugData. Every row ends with a trailing comma, and ChDataLog must
        /// hold at least eight values.
        /// </summary>
        public static void LogLSADCDebugData(LSADCDebugData debugData, bool append)
        {
            try
            {
                string str = "";
                StreamWriter swLog = new StreamWriter(FWAppObj.FWHost.AppDataFolder + @"LogFiles\LsadcDebugLog.csv", append);
                if (!append)
                {
                    str = "DMA Count,CLK Tick Index,LSADC Clk Tick,Estimated Tick,";
                    for (int j = 0; j < 8; j++)
                        str += "Channel " + j.ToString() + ",";
                }
                else
                {
                    str += debugData.m_DmaCount.ToString() + ",";
                    str += debugData.m_TimeInd.ToString() + ",";
                    str += debugData.m_Timestamp.ToString() + ",";
                    str += debugData.m_EstiClkTick.ToString() + ",";
                    for (int j = 0; j < 8; j++)
                        str += debugData.ChDataLog[j].ToString() + ",";
                }
                swLog.WriteLine(str);
                swLog.Close();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "USBPD : ModuleHelper : LogMemoryUsage() -> ", ex);
            }
        }

        /// <summary>
        /// With append false the file is recreated holding only the current date and time, and str
        /// and arrRawData are ignored. With append true a line stamped by GetTime_CPU is added,
        /// followed on a new line by the bytes in hex when arrRawData is non-null.
        /// </summary>
        public static void LogDMA_DebugData(string str, byte[] arrRawData, bool append)
        {
            try
            {
                string strLog = "";
                StreamWriter swLog = new StreamWriter(FWAppObj.FWHost.AppDataFolder + @"LogFiles\LsadcDMA_DebugLog.log", append);
                if (!append)
                {
                    strLog = DateTime.Now.ToString();
                }
                else
                {
                    strLog = HelperC2Lib.GetTime_CPU() + " : " + str;
                    if (arrRawData != null)
                    {
                        string strData = "";
                        for (int i = 0; i < arrRawData.Length; i++)
                        {
                            // Each byte becomes two uppercase hex digits plus a space, so {0x0A,
                            // 0xFF} gives "0A FF ".
                            strData += arrRawData[i].ToString("X").PadLeft(2, '0') + " ";
                        }
                        strLog += "\n" + strData;
                    }
                }
                swLog.WriteLine(strLog);
                swLog.Close();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "USBPD : ModuleHelper : LogDMA_DebugData() -> ", ex);
            }
        }

        /// <summary>
        /// Truncates toward zero at three decimals rather than rounding: 1.23456 gives 1.234 and
        /// -1.2349 gives -1.234.
        /// </summary>
        public static double RoundOff3digits(double value)
        {
            double retVal = -1;
            try
            {
                int iTemp = (int)(value * 1000);

                retVal = ((double)iTemp / 1000.0);
            }
            catch (Exception ex)
            {
                retVal = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "ModuleHelper->  RoundOff3digits()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Exactly 5.0 ignores the tolerance and returns the fixed window 4.75 to 5.45. Any other
        /// value gets a symmetric window of iTolerancePerc percent, computed in double: 9.0 with 5
        /// gives (9.0*5)/100 = 0.45, so the window is 8.55 to 9.45.
        /// </summary>
        public static void GetValueLimits(double vltValue, int iTolerancePerc, out double minLimit, out double maxLimit)
        {
            try
            {
                // This is an exact floating-point comparison, so 5.0000001 takes the percentage
                // path.
                if (vltValue == 5.0)
                {
                    minLimit = 4.75;
                    maxLimit = 5.45;
                    return;
                }

                double diffVlt = (vltValue * iTolerancePerc) / 100;

                minLimit = vltValue - diffVlt;
                maxLimit = vltValue + diffVlt;
            }
            catch (Exception ex)
            {
                minLimit = vltValue;
                maxLimit = vltValue;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "ModuleHelper->  GetVoltageLimits()" + ex);
            }

        }

        /// <summary>
        /// Returns a timestamped CSV path inside a fixed folder, creating the folder if needed but
        /// not the file. The name comes from DateTime.Now.ToString() with '/' and ':' replaced by
        /// '_', so its layout follows the current culture and may keep spaces. If creating the
        /// folder throws, the bare file name without a folder is returned.
        /// </summary>
        public static string GenerateValidationFile()
        {
            string strTimeStamp = DateTime.Now.ToString().Replace('/', '_').Replace(':', '_');
            string strOutFile = @"PDC2_PktStreaming" + strTimeStamp + ".csv";
            try
            {
                string temppath = @"C:\Temp\USB_PD\";
                if (!Directory.Exists(temppath))
                    Directory.CreateDirectory(temppath);
                // The @ before the variable is only C#'s verbatim-identifier syntax and changes
                // nothing; temppath already ends with a backslash.
                strOutFile = @temppath + strOutFile;
                return strOutFile;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "CClineStreamerData : GenerateValidationFile() - " + ex.ToString());
                return strOutFile;
            }
        }

        /// <summary>
        /// Builds an underscore-separated stamp from the clock fields without zero padding, so 9 ms
        /// appears as "9" and the stamps do not sort as text. Each field reads DateTime.Now
        /// separately, so the fields can come from different instants.
        /// </summary>
        public static string GetTime_CPU()
        {
            string strRet = "";
            try
            {
                strRet += DateTime.Now.Hour.ToString();
                strRet += "_" + DateTime.Now.Hour.ToString();
                strRet += "_" + DateTime.Now.Minute.ToString();
                strRet += "_" + DateTime.Now.Second.ToString();
                strRet += "_" + DateTime.Now.Millisecond.ToString();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "HelperC2Lib : GetTime_CPU() - " + ex.ToString());
            }
            return strRet;
        }


    }
}
