/*
 * Static helpers for a test application: they decode numbers from raw byte arrays in either byte
 * order, format measured values with SI prefixes and unit suffixes, manipulate bits and
 * two's-complement values, and convert between hex text and byte lists. They also build date and
 * time strings, delete temporary files under the host's application data folder, and check
 * certification filters against device profiles. Initialize must run first, because many methods
 * log through the shared m_Host and would fail inside their catch blocks if it were null; other
 * methods log through FWAppObj.FWHost instead. The volt, current, power, time and throughput
 * formatters strip the sign and then call FormatNumber, which reads the shared NO_DECIMAL_DIGITS
 * width.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using AppFrameWork;
using AppFrameWork.MOIConfiguration;
using Newtonsoft.Json;


namespace AppFrameWork
{
    public static class StaticHelpers
    {
        /// <summary>
        /// Host used for debug logging and for AppDataFolder paths by most methods here; it is only
        /// assigned by Initialize, so callers must run Initialize before any method that can reach
        /// a catch block or DeleteAppTempFiles.
        /// </summary>
        public static Host m_Host;
        public static string AppName = "Northwind Automated Test Solution";

        /// <summary>
        /// Win32 imports used only by HandleMemoryLeak; GetCurrentProcess returns a pseudo-handle
        /// for the calling process, which needs no closing.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);
        [DllImport("KERNEL32.DLL", EntryPoint = "GetCurrentProcess", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr GetCurrentProcess();
        /// <summary>
        /// Stores the host for later logging and path building; it has no other effect and returns
        /// true unconditionally.
        /// </summary>
        public static bool Initialize(Host host)
        {
            m_Host = host;
            return true;
        }

        /// <summary>
        /// Reads eight bytes starting at start and reinterprets them as an IEEE 754 double, so the
        /// caller chooses the byte order of the source data.
        /// </summary>
        public static double GetDoubleFromByte(byte[] byteArray, int start, bool isLittleEndian)
        {
            byte[] buff = new byte[8];
            double binToCon;
            // Too few bytes after start gives -1, which callers cannot tell apart from a real -1.0
            // value; a negative start passes this check and instead fails inside the try, giving
            // 0.
            if (start + 8 > byteArray.Length)
            {
                return -1;
            }

            try
            {
                // For big-endian input the bytes are copied in reverse so buff ends up with the
                // least significant byte first, which is the layout BitConverter reads on a
                // little-endian machine.
                if (isLittleEndian == false)
                {
                    buff[7] = byteArray[start];
                    buff[6] = byteArray[start + 1];
                    buff[5] = byteArray[start + 2];
                    buff[4] = byteArray[start + 3];
                    buff[3] = byteArray[start + 4];
                    buff[2] = byteArray[start + 5];
                    buff[1] = byteArray[start + 6];
                    buff[0] = byteArray[start + 7];
                }
                else
                {
                    buff[0] = byteArray[start];
                    buff[1] = byteArray[start + 1];
                    buff[2] = byteArray[start + 2];
                    buff[3] = byteArray[start + 3];
                    buff[4] = byteArray[start + 4];
                    buff[5] = byteArray[start + 5];
                    buff[6] = byteArray[start + 6];
                    buff[7] = byteArray[start + 7];
                }
                // BitConverter reads buff in the machine's native byte order, so both branches
                // assume a little-endian host.
                binToCon = BitConverter.ToDouble(buff, 0);
            }
            catch (System.Exception e)
            {
                // Any indexing failure is logged through m_Host and turned into 0.
                m_Host.WriteToDebugLogger(DebugModeType.DEBUG, "Error in Byte to Double Conversion", e);
                binToCon = 0;
            }

            return binToCon;
        }

        /// <summary>
        /// Assembles a signed 32-bit integer from four bytes; for example, bytes 01 02 03 04 read
        /// little-endian give 0x04030201, and read big-endian give 0x01020304.
        /// </summary>
        public static int GetInt32FromByteArray(byte[] byteArray, int start, bool isLittleEndian)
        {
            int result = 0;
            try
            {
                if (isLittleEndian == false)
                {
                    // Shifting the top byte by 24 sets the sign bit when that byte is 0x80 or
                    // more, so the result can be negative; the additions never overlap because
                    // each byte occupies its own 8-bit lane.
                    result = byteArray[start + 3];
                    result += (byteArray[start + 2] << 8);
                    result += (byteArray[start + 1] << 16);
                    result += (byteArray[start] << 24);
                }
                else
                {
                    result = byteArray[start];
                    result += (byteArray[start + 1] << 8);
                    result += (byteArray[start + 2] << 16);
                    result += (byteArray[start + 3] << 24);
                }
            }
            catch (System.Exception e)
            {
                // On an out-of-range index the exception is logged and whatever partial sum had
                // been built is returned; the big-endian branch reads the highest index first, so
                // it returns 0 in that case.
                m_Host.WriteToDebugLogger(DebugModeType.DEBUG, "ERROR:WfmReader:GetInt32: Can not convert the byte Array to Int: Index=" + start, e);
            }
            return result;
        }

        /// <summary>
        /// Copies numberOfBytes bytes from start and decodes them as ASCII, so any byte above 0x7F
        /// becomes '?'.
        /// </summary>
        public static string GetStringFromByteArray(byte[] byteArray, int start, int numberOfBytes)
        {
            Encoding encodingType = Encoding.ASCII;
            // The buffer is allocated outside the try, so a negative numberOfBytes throws to the
            // caller rather than being logged.
            byte[] stringContainer = new byte[numberOfBytes];

            try
            {
                Buffer.BlockCopy(byteArray, start, stringContainer, 0, numberOfBytes);
            }
            catch (System.Exception e)
            {
                m_Host.WriteToDebugLogger(DebugModeType.DEBUG, "ERROR:WfmReader:GetString: Can not convert the byte Array to String: Index=" + start, e);
            }

            // If the copy failed, the buffer is still all zeros and the result is numberOfBytes
            // NUL characters rather than an empty string.
            return encodingType.GetString(stringContainer);
        }

        /// <summary>
        /// Combines two bytes into a 16-bit value; it has no try block, so an index past the end of
        /// the array throws to the caller.
        /// </summary>
        public static ushort GetUShortFromByteArray(byte[] byteArray, int start, bool isLittleEndian)
        {
            ushort result = 0;
            if (isLittleEndian == false)
            {
                result = byteArray[start];
                result += (ushort)(byteArray[start + 1] << 8);
            }
            else
            {
                result = byteArray[start + 1];
                result += (ushort)(byteArray[start] << 8);
            }
            return result;
        }

        /// <summary>
        /// Formats a data rate with an SI prefix and a "B/s" suffix; the sign is removed before
        /// FormatNumber because that method's fixed character positions only fit an unsigned
        /// mantissa.
        /// </summary>
        public static string FormatThroughput(double value, Units inUnits)
        {
            bool isNegative = false;
            if (value < 0)
            {
                isNegative = true;
                value = value * (-1.0);
            }
            string str = FormatNumber(value, inUnits);
            if (isNegative)
                str = '-' + str + "B/s";
            else
                str = str + "B/s";

            return str;
        }

        /// <summary>
        /// Renders an integer in the chosen base with a one-character prefix; any exception leaves
        /// the plain decimal text set on the first line.
        /// </summary>
        public static string ConvertFormat(NumberFormat fmt, int val)
        {
            string convertedString = val.ToString();
            try
            {
                if (fmt == NumberFormat.HEX)
                {
                    // "X" formats the two's-complement bit pattern, so -1 becomes "0xFFFFFFFF" and
                    // 255 becomes "0xFF"; Binary and Octal likewise give "b11111111" and "O377"
                    // for 255.
                    convertedString = "0x" + string.Format("{0:X}", val);
                }
                else if (fmt == NumberFormat.Decimal)
                {
                    convertedString = val.ToString();
                }
                else if (fmt == NumberFormat.Binary)
                {
                    convertedString = "b" + Convert.ToString(val, 2);
                }
                else if (fmt == NumberFormat.Octal)
                {
                    convertedString = "O" + Convert.ToString(val, 8);
                }
                else if (fmt == NumberFormat.ASCII)
                {
                    // Printable values are padded with a space on each side; a value above 0xFFFF
                    // makes Convert.ToChar throw OverflowException, which the empty catch absorbs,
                    // leaving the decimal text.
                    if (val >= 33)
                        convertedString = " " + Convert.ToChar(val).ToString() + " ";
                    else
                    {
                        // Names below 33 come from this table as written. Negative values
                        // fall to "NA".
                        switch (val)
                        {
                            case 0x00: convertedString = "NUL"; break;
                            case 0x01: convertedString = "SOH"; break;
                            case 0x02: convertedString = "STX"; break;
                            case 0x03: convertedString = "ETX"; break;
                            case 0x04: convertedString = "EOT"; break;
                            case 0x05: convertedString = "ENQ"; break;
                            case 0x06: convertedString = "ACK"; break;
                            case 0x07: convertedString = "BEL"; break;
                            case 0x08: convertedString = "BS"; break;
                            case 0x09: convertedString = "TAB"; break;
                            case 0x0A: convertedString = "LF"; break;
                            case 0x0B: convertedString = "VT"; break;
                            case 0x0C: convertedString = "FF"; break;
                            case 0x0D: convertedString = "CR"; break;
                            case 0x0E: convertedString = "SO"; break;
                            case 0x0F: convertedString = "SI"; break;
                            case 0x10: convertedString = "DLE"; break;
                            case 0x11: convertedString = "DC1"; break;
                            case 0x12: convertedString = "DC2"; break;
                            case 0x13: convertedString = "DC3"; break;
                            case 0x14: convertedString = "DC4"; break;
                            case 0x15: convertedString = "NAK"; break;
                            case 0x16: convertedString = "SYN"; break;
                            case 0x17: convertedString = "ETB"; break;
                            case 0x18: convertedString = "CAN"; break;
                            case 0x19: convertedString = "EM"; break;
                            case 0x1A: convertedString = "SUB"; break;
                            case 0x1B: convertedString = "ESC"; break;
                            case 0x1C: convertedString = "FS"; break;
                            case 0x1D: convertedString = "GS"; break;
                            case 0x1E: convertedString = "RS"; break;
                            case 0x1F: convertedString = "US"; break;
                            case 0x20: convertedString = "(space)"; break;
                            default: convertedString = "NA"; break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return convertedString;
        }

        /// <summary>
        /// Computes a 16-bit CRC over the input words with the polynomial 0x1021, seeding the
        /// register with reg; the result is the complemented register masked to 0..0xFFFF.
        /// </summary>
        public static Int32 Compute_CRC_16_BITS(Int32[] input, Int32 reg)
        {
            Int32 regVal = reg;
            try
            {
                Int32 poly = 0x1021;
                for (int i = 0; i < input.Length; i++)
                {
                    // The loop runs 17 times, so for each word it feeds bits 16 down to 0, most
                    // significant first; each step XORs the polynomial in when the outgoing
                    // register bit differs from the data bit.
                    for (int j = 0; j < 17; j++)
                    {
                        bool bit = (((input[i] >> (16 - j)) & 1) == 1);
                        bool c15 = (((regVal >> 15) & 1) == 1);
                        regVal = regVal << 1;
                        if (c15 ^ bit)
                            regVal = regVal ^ poly;

                    }
                    // The register is trimmed to 16 bits only after each full word, so during the
                    // 17 shifts bits above bit 15 pile up, but they never reach bit 15, the only
                    // bit tested.
                    regVal = regVal & (0xFFFF);
                }

                // The final inversion is masked again because ~ on an Int32 also sets the upper 16
                // bits.
                regVal = ~regVal;
                regVal = regVal & (0xFFFF);
            }
            catch (System.Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "HostHelper : Compute_CRC_16_BITS() -> ", ex);
            }

            return regVal;
        }

        /// <summary>
        /// Turns a long-form date text into "yyyy-MM-dd": the month is found by name anywhere in
        /// the text, the last four characters are taken as the year, and every digit before them
        /// forms the day. When no date can be built, the input is returned unchanged.
        /// </summary>
        public static string GetRFCfrom_TolongDatatype(string dateinToLong)
        {
            string aastrassdate = "";
            try
            {
                Dictionary<string, string> monthMapping = new Dictionary<string, string>
                {
                    { "january", "01" },
                    { "february", "02" },
                    { "march", "03" },
                    { "april", "04" },
                    { "may", "05" },
                    { "june", "06" },
                    { "july", "07" },
                    { "august", "08" },
                    { "september", "09" },
                    { "october", "10" },
                    { "november", "11" },
                    { "december", "12" }
                };
                string newMonth = "";
                string newYear = "", newDay = "";
                try
                {
                    // Month names are tried in the order listed, case-insensitively, and the first
                    // one contained anywhere in the text wins, including inside a longer word.
                    foreach (KeyValuePair<string, string> kvp in monthMapping)
                    {
                        string str = dateinToLong;
                        if (str.ToLower().Contains(kvp.Key))
                        {
                            newMonth = kvp.Value;
                            break;
                        }
                    }
                    // Input shorter than four characters makes Substring throw; the inner catch
                    // logs it, aastrassdate stays empty, and the finally block returns the
                    // original text.
                    newYear = dateinToLong.Substring(dateinToLong.Length - 4);
                    newDay = dateinToLong.Substring(0, dateinToLong.Length - 4);
                    // Digits from anywhere before the year are concatenated, so any other number
                    // in that part of the text becomes part of the day.
                    newDay = new string(newDay.Where(char.IsDigit).ToArray());
                    if (newYear != "" && newMonth != "" && newDay != "")
                    {
                        // This raw year+month+day concatenation is assigned before the DateTime is
                        // built, so if the constructor rejects the day (such as 31 in a 30-day
                        // month) the catch leaves this concatenation as the return value instead
                        // of the input.
                        aastrassdate = newYear + newMonth + newDay;
                        DateTime dt = new DateTime(Convert.ToInt32(newYear), Convert.ToInt32(newMonth), Convert.ToInt32(newDay));
                        aastrassdate = dt.ToString("yyyy-MM-dd");
                    }
                }
                catch (Exception ex)
                {
                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, string.Format("{0} +{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                }
            }
            finally
            {
                // Runs even after an exception, so an empty result always falls back to the
                // caller's text; a null input is returned as null.
                if (string.IsNullOrEmpty(aastrassdate))
                    aastrassdate = dateinToLong;
            }
            return aastrassdate;
        }

        /// <summary>
        /// Asks Windows to trim this process's working set when it exceeds a fixed size, then
        /// blocks the caller; all errors are swallowed.
        /// </summary>
        public static void HandleMemoryLeak()
        {
            try
            {
                IntPtr pHandle = GetCurrentProcess();
                // WorkingSet64 is in bytes; two divisions by 1024 give whole megabytes, so the
                // threshold below is 700 MB.
                Int64 app_memoryUsage = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / 1024 / 1024;
                if (app_memoryUsage > 700)
                {
                    // Passing -1 for both the minimum and the maximum is the Win32 request to
                    // remove as many pages as possible from the working set; it moves pages out of
                    // physical memory but frees no managed objects.
                    SetProcessWorkingSetSize(pHandle, -1, -1);
                    // The three-second sleep runs on the caller's thread, and only after a trim.
                    System.Threading.Thread.Sleep(3000);
                }
            }
            catch (System.Exception)
            {
            }
        }

        public static void FlushMemory(Host HostRef)
        {
            try
            {
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.STATUS, "USBPD : ModuleHelper : FlushMemory() ", ex);
            }
        }

        /// <summary>
        /// Mirrors the low iNoOfBits bits of iInput; for example, 0b0011 over 4 bits gives 0b1100
        /// (12), bits above iNoOfBits are ignored, and iNoOfBits of 0 returns 0.
        /// </summary>
        public static uint ReverseNumber(uint iInput, int iNoOfBits)
        {
            uint iOutput = 0x0;
            try
            {
                int i, ReverseBitCounter;
                ReverseBitCounter = iNoOfBits - 1;
                for (i = 0; i < iNoOfBits; i++)
                {
                    uint temp;
                    temp = (((iInput >> i) & 0x01));
                    iOutput = (iOutput | (temp << ReverseBitCounter));
                    --ReverseBitCounter;
                }
            }
            catch (System.Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.DEBUG, "ModuleHelper : ReverseNumber() : ", ex);
            }

            return iOutput;
        }

        /// <summary>
        /// Scales a value from the given prefix unit to the base unit, e.g. 5 with MILLI gives
        /// 0.005.
        /// </summary>
        public static double ConvertToBaseUnits(double value, Units inUnits)
        {
            double returnValue = 0.0;
            switch (inUnits)
            {
                case Units.GIGA:
                    returnValue = (value * 1e9);
                    break;
                case Units.MEGA:
                    returnValue = (value * 1e6);
                    break;
                case Units.KILO:
                    returnValue = (value * 1e3);
                    break;
                case Units.BASE_UNIT:
                    returnValue = (value * 1);
                    break;
                case Units.MILLI:
                    returnValue = (value * 1.0e-3);
                    break;
                case Units.MICRO:
                    returnValue = (value * 1e-6);
                    break;
                case Units.NANO:
                    returnValue = (value * 1e-9);
                    break;
                case Units.PICO:
                    returnValue = (value * 1e-12);
                    break;
                case Units.FEMTO:
                    returnValue = (value * 1e-15);
                    break;
                // Any unit not listed, such as SECONDS, is returned unchanged.
                default:
                    returnValue = value;
                    break;
            }
            return returnValue;
        }
        /// <summary>
        /// Number of digits after the decimal point in FormatNumber's scientific pattern;
        /// FormatVolt changes it for one call and then sets it back to 3, not to its earlier value.
        /// </summary>
        public static int NO_DECIMAL_DIGITS = 3;

        /// <summary>
        /// Rounds to exroundoff decimals (halves away from zero), strips the sign, formats through
        /// FormatNumber with exroundoff mantissa digits, then appends 'V'.
        /// </summary>
        public static string FormatVolt(this double value, Units inUnits = Units.BASE_UNIT, int exroundoff = 3)
        {
            bool isNegative = false;
            // Must be set before FormatNumber runs because FormatNumber derives every character
            // position from this shared field.
            NO_DECIMAL_DIGITS = exroundoff;
            value = Math.Round(value, exroundoff, MidpointRounding.AwayFromZero);

            if (value < 0)
            {
                isNegative = true;
                value = value * (-1.0);
            }
            string str = FormatNumber(value, inUnits);

            if (isNegative)
                str = '-' + str + 'V';
            else
                str = str + 'V';
            NO_DECIMAL_DIGITS = 3;
            return str;
        }

        /// <summary>
        /// Rounds to three decimals with the default midpoint mode (halves go to the even digit),
        /// then formats with an 'A' suffix; the sign is handled here for the same reason as in
        /// FormatThroughput.
        /// </summary>
        public static string FormatCurrent(this double value, Units inUnits = Units.BASE_UNIT)
        {
            bool isNegative = false;
            value = Math.Round(value, 3);

            if (value < 0)
            {
                isNegative = true;
                value = value * (-1.0);
            }
            string str = FormatNumber(value, inUnits);

            if (isNegative)
                str = '-' + str + 'A';
            else
                str = str + 'A';

            return str;
        }

        /// <summary>
        /// Same steps as FormatCurrent with a 'W' suffix.
        /// </summary>
        public static string FormatPower(this double value, Units inUnits = Units.BASE_UNIT)
        {
            bool isNegative = false;
            value = Math.Round(value, 3);

            if (value < 0)
            {
                isNegative = true;
                value = value * (-1.0);
            }
            string str = FormatNumber(value, inUnits);

            if (isNegative)
                str = '-' + str + "W";
            else
                str = str + "W";

            return str;
        }

        /// <summary>
        /// Formats seconds with an 'S' suffix and no pre-rounding; the default SECONDS unit makes
        /// FormatNumber skip scaling.
        /// </summary>
        public static string FormatTime(this double value, Units inUnits = Units.SECONDS)
        {
            string str = "";
            try
            {
                bool isNegative = false;

                if (value < 0)
                {
                    isNegative = true;
                    value = value * (-1.0);
                }
                str = FormatNumber(value, inUnits);

                if (isNegative)
                    str = '-' + str + 'S';
                else
                    str = str + 'S';
            }
            catch (Exception ex)
            {
                // Unlike the other formatters, this one logs through FWAppObj.FWHost and returns
                // an empty string on failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "QIengine : FormatTime() -> ", ex);
            }
            return str;
        }

        /// <summary>
        /// Turns a non-negative value into engineering notation: it prints the base-unit value in
        /// scientific form, then moves the decimal point so the exponent becomes a multiple of
        /// three and appends the matching SI prefix letter. Exponents +0 to +11 and -0 to -15 are
        /// handled; any other exponent returns the raw scientific text, e.g. "1.000E+12".
        /// </summary>
        public static string FormatNumber(double value, Units inUnits)
        {
            string aestrOutput = "";
            int si = 0;
            try
            {
                double outputVal = value;
                // Values already in base units, or in seconds, skip scaling.
                if ((inUnits != Units.BASE_UNIT) && (inUnits != Units.SECONDS))
                {
                    outputVal = ConvertToBaseUnits(value, inUnits);
                }

                // The mantissa pattern is "0." followed by NO_DECIMAL_DIGITS zeros. Every index
                // below (strlenght, strlenght-2, strlenght-3) assumes this layout and a single
                // exponent digit.
                string strFormat = "";
                strFormat = strFormat.PadRight(NO_DECIMAL_DIGITS, '0');
                aestrOutput = outputVal.ToString("0." + strFormat + "E+0");

                // With 3 digits the pattern "0.000E+0" gives text like "1.235E+3", which is 3 + 5
                // = 8 characters: mantissa up to index 4, 'E' at 5, sign at 6 and the exponent
                // from index 7.
                int strlenght = (NO_DECIMAL_DIGITS + 5);
                // Text shorter than the expected layout cannot be split at these positions, so an
                // empty string is returned and the value is logged.
                if (aestrOutput.Length < strlenght)
                {
                    m_Host.WriteToDebugLogger(DebugModeType.DEBUG, "Invalid value passed : " + value + ", Modified : " + aestrOutput);
                    return "";
                }

                int temp = 0;
                // Everything from the exponent's first digit to the end is parsed, so two-digit
                // exponents such as "10" are read whole.
                if (int.TryParse(aestrOutput.Substring(strlenght - 1), out temp) == false)
                {
                    m_Host.WriteToDebugLogger(DebugModeType.DEBUG, "Invalid exponential power : " + aestrOutput);
                    return "";
                }

                StringBuilder str = new StringBuilder(aestrOutput);
                // A leading minus on the value shifts every position by one, so the character
                // checked here would be 'E' and a positive exponent would be treated as negative;
                // this is why callers strip the sign first.
                if (aestrOutput[strlenght-2] == '+')
                {
                    switch (temp)
                    {
                        // Exponent 0 needs no shift: removing from position strlenght-3 drops
                        // "E+0", so "1.235E+0" becomes "1.235".
                        case 0:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            aestrOutput = str.ToString();
                            break;
                        // Exponent 1 shifts the point one place right: "1.235E+1" loses its '.',
                        // giving "1235E+1", gets a point after two digits, giving "12.35E+1", and
                        // the exponent tail is cut off, leaving "12.35".
                        case 1:
                            str.Remove(1, 1);
                            str.Insert(2, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            aestrOutput = str.ToString();
                            break;
                        case 2:
                            str.Remove(1, 1);
                            str.Insert(3, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            aestrOutput = str.ToString();
                            break;
                        // Exponents that are multiples of three keep the mantissa and only add the
                        // prefix: 1234 prints as "1.234E+3" and becomes "1.234 K".
                        case 3:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" K");
                            aestrOutput = str.ToString();
                            break;
                        // 12340 prints as "1.234E+4"; removing the point and reinserting it after
                        // two digits gives "12.34 K".
                        case 4:
                            str.Remove(1, 1);
                            str.Insert(2, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" K");
                            aestrOutput = str.ToString();
                            break;
                        case 5:
                            str.Remove(1, 1);
                            str.Insert(3, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" K");
                            aestrOutput = str.ToString();
                            break;
                        case 6:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" M");
                            aestrOutput = str.ToString();
                            break;
                        case 7:
                            str.Remove(1, 1);
                            str.Insert(2, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" M");
                            aestrOutput = str.ToString();
                            break;
                        case 8:
                            str.Remove(1, 1);
                            str.Insert(3, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" M");
                            aestrOutput = str.ToString();
                            break;
                        case 9:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" G");
                            aestrOutput = str.ToString();
                            break;
                        // With a two-digit exponent the text is one character longer, but the cut
                        // still starts at strlenght-3 and uses the full current length, so
                        // "1.000E+10" becomes "10.00 G".
                        case 10:
                            str.Remove(1, 1);
                            str.Insert(2, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" G");
                            aestrOutput = str.ToString();
                            break;
                        case 11:
                            str.Remove(1, 1);
                            str.Insert(3, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" G");
                            aestrOutput = str.ToString();
                            break;
                    }
                }
                else
                {
                    // Negative exponents step down through milli to femto, so the point moves the
                    // other way: exponent -1 shifts two places (hundreds of milli), and exponent
                    // -2 shifts one place (tens of milli).
                    switch (temp)
                    {
                        case 0:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            aestrOutput = str.ToString();
                            break;
                        // 0.123 prints as "1.230E-1"; the point moves after three digits, giving
                        // "123.0 m".
                        case 1:
                            str.Remove(1, 1);
                            str.Insert(3, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" m");
                            aestrOutput = str.ToString();
                            break;
                        // 0.0123 prints as "1.230E-2"; the point moves after two digits, giving
                        // "12.30 m".
                        case 2:
                            str.Remove(1, 1);
                            str.Insert(2, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" m");
                            aestrOutput = str.ToString();
                            break;
                        // 0.00123 prints as "1.230E-3" and only needs the suffix, giving "1.230
                        // m".
                        case 3:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" m");
                            aestrOutput = str.ToString();
                            break;
                        case 4:
                            str.Remove(1, 1);
                            str.Insert(3, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" µ");
                            aestrOutput = str.ToString();
                            break;
                        case 5:
                            str.Remove(1, 1);
                            str.Insert(2, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" µ");
                            aestrOutput = str.ToString();
                            break;
                        case 6:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" µ");
                            aestrOutput = str.ToString();
                            break;
                        case 7:
                            str.Remove(1, 1);
                            str.Insert(3, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" n");
                            aestrOutput = str.ToString();
                            break;
                        case 8:
                            str.Remove(1, 1);
                            str.Insert(2, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" n");
                            aestrOutput = str.ToString();
                            break;
                        case 9:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" n");
                            aestrOutput = str.ToString();
                            break;
                        case 10:
                            str.Remove(1, 1);
                            str.Insert(3, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" p");
                            aestrOutput = str.ToString();
                            break;
                        case 11:
                            str.Remove(1, 1);
                            str.Insert(2, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" p");
                            aestrOutput = str.ToString();
                            break;
                        case 12:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" p");
                            aestrOutput = str.ToString();
                            break;
                        case 13:
                            str.Remove(1, 1);
                            str.Insert(3, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" f");
                            aestrOutput = str.ToString();
                            break;
                        case 14:
                            str.Remove(1, 1);
                            str.Insert(2, '.');
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" f");
                            aestrOutput = str.ToString();
                            break;
                        case 15:
                            str.Remove((strlenght - 3), aestrOutput.Length - (strlenght - 3));
                            str.Append(" f");
                            aestrOutput = str.ToString();
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged through m_Host, and whatever text had been built so far is
                // returned.
                m_Host.WriteToDebugLogger(DebugModeType.DEBUG, "ModuleHelper : FormatNumber() : ", ex);
            }
            return aestrOutput;
        }

        /// <summary>
        /// Reads the array as a binary number, most significant element first; [1,0,1] gives 5.
        /// Each element is multiplied by its power of two, so values other than 0 and 1 are not
        /// rejected.
        /// </summary>
        public static int ConvertBintoInt(int[] bindata)
        {
            int decimalval = 0;
            for (int i = 0; i < bindata.Length; i++)
            {
                int power = bindata.Length - i - 1;
                decimalval = decimalval + (int)(bindata[i] * Math.Pow(2, power));
            }
            return decimalval;
        }

        /// <summary>
        /// Extracts the inclusive bit field from stopindex down to startindex as an unsigned
        /// number; for pdodata 0xF0 with stop 7 and start 4 the bits are 1,1,1,1, giving 15.
        /// </summary>
        public static int GetBitValuefromPayload(int stopindex, int startindex, uint pdodata)
        {
            int decimalvalue = 0;
            int index = 0;
            // startindex greater than stopindex + 1 makes the array length negative and throws;
            // startindex equal to stopindex + 1 gives an empty array and a result of 0.
            int[] requiredBits = new int[(stopindex - startindex) + 1];

            for (int i = stopindex; i >= startindex; i--)
            {
                // C# masks int shift counts to five bits, so an index of 32 reads bit 0 again.
                requiredBits[index] = ((((int)pdodata) >> i) & 0x1);
                index = index + 1;
            }
            decimalvalue = ConvertBintoInt(requiredBits);
            return decimalvalue;
        }

        /// <summary>
        /// Tests one bit of pdodata; bitpos is taken modulo 32 by the shift.
        /// </summary>
        public static bool GetBit(int bitpos, uint pdodata)
        {
            bool bit = false;
            int bit1 = (((int)pdodata >> bitpos) & 0x1);
            if (bit1 == 1)
                bit = true;
            return bit;
        }


        /// <summary>
        /// Same bit test as GetBit but returns 0 or 1 as an int.
        /// </summary>
        public static int GetBitVal(int bitpos, uint pdodata)
        {

            int bit1 = (((int)pdodata >> bitpos) & 0x1);

            return bit1;
        }


        public static void LogMemoryUsage(string strMsg)
        {
        }

        /// <summary>
        /// Writes one line to Logger2.log in the host's LogFiles folder through FWAppObj.FWHost.
        /// </summary>
        public static void MemoryUsageInfo(string str, bool overWrite = true)
        {
            try
            {
                string strMissingfileLoc = FWAppObj.FWHost.AppDataFolder + "LogFiles\\Logger2.log";
                // The flag is passed as StreamWriter's append argument, so the default true adds
                // to the file and false replaces its contents.
                StreamWriter sw = new StreamWriter(strMissingfileLoc, overWrite);
                sw.WriteLine(str);
                sw.Close();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "USBPD : ModuleHelper : LogMemoryUsage() -> ", ex);
            }
        }
        /// <summary>
        /// Truncates toward zero at three decimals instead of rounding: 1.2349 gives 1.234 and
        /// -1.2349 gives -1.234.
        /// </summary>
        public static double RoundOff3digits(double value)
        {
            double roundOfValue = -1;
            try
            {
                int intValue = (int)(value * 1000);
                roundOfValue = intValue / 1000.0;
            }
            catch (System.Exception ex)
            {
                roundOfValue = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ModuleHelper->  RoundOff3digits()" + ex);
            }
            return roundOfValue;
        }

        /// <summary>
        /// Same truncation at five decimals; its error message reuses the three-digit method's
        /// text.
        /// </summary>
        public static double RoundOff5digits(double value)
        {
            double roundOfValue = -1;
            try
            {
                int intValue = (int)(value * 100000);
                roundOfValue = intValue / 100000.0;
            }
            catch (System.Exception ex)
            {
                roundOfValue = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "ModuleHelper->  RoundOff3digits()" + ex);
            }
            return roundOfValue;
        }

        /// <summary>
        /// Default pattern gives two-digit day, month and year, an underscore, then 24-hour hours,
        /// minutes and seconds, which suits file names because it has no separators.
        /// </summary>
        public static string GetCurrentDateAndTime(string strformat = "ddMMyy_HHmmss")
        {
            string strDateTime = DateTime.Now.ToString(strformat);
            return strDateTime;
        }

        /// <summary>
        /// Builds day-month-year and 24-hour time with each part zero-padded to two digits, reading
        /// DateTime.Now separately for each part.
        /// </summary>
        public static string GetCurrentDateAndTimewithcoln()
        {
            string datenow = "";
            string _curyear = DateTime.Now.Year.ToString();
            string _curmonth = DateTime.Now.Month.ToString().PadLeft(2, '0');
            string _curday = DateTime.Now.Day.ToString().PadLeft(2, '0');
            string _curhr = DateTime.Now.Hour.ToString().PadLeft(2, '0');
            string _curmin = DateTime.Now.Minute.ToString().PadLeft(2, '0');
            string _cursec = DateTime.Now.Second.ToString().PadLeft(2, '0');
            datenow = _curday + "-" + _curmonth + "-" + _curyear + " " + _curhr + ":" + _curmin + ":" + _cursec;  //02-04-2024 15:26:30
            return datenow;
        }

        /// <summary>
        /// Removes the characters / : * ? " &lt; &gt; | and backslash, which Windows does not allow
        /// in file names; null gives an empty string.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            string aestrOut = "";
            try
            {
                if (str != null)
                    aestrOut = Regex.Replace(str, @"[/:*?""<>|]", "").Replace("\\", "");
            }
            catch (Exception ex)
            {
            }
            return aestrOut.ToString();
        }

        /// <summary>
        /// Only the last digit is used, so 12 gives "2nd" and 23 gives "3rd"; negative inputs keep
        /// their sign, e.g. -1 gives "-1th".
        /// </summary>
        public static string nthDescription(this int i)
        {
            string nth = "";
            i = i % 10;

            switch (i)
            {
                case 0:
                    nth = "0th";
                    break;
                case 1:
                    nth = "1st";
                    break;
                case 2:
                    nth = "2nd";
                    break;
                case 3:
                    nth = "3rd";
                    break;
                default:
                    nth = string.Format("{0}th", i);
                    break;
            }

            return nth;
        }

        /// <summary>
        /// Lower-cases the text, turns underscores into spaces, capitalises the first letter of
        /// each word and joins the words without spaces, so "MY_VALUE name" gives "MyValueName".
        /// </summary>
        public static String ToCamelCase(String text)
        {
            text = text.ToLower();
            if (text.Contains("_"))
                text = text.Replace("_", " ");
            // Split() with no arguments splits on whitespace, so empty text or two separators in a
            // row give an empty word, and i[0] then throws IndexOutOfRangeException to the caller.
            return String.Join(" ", text.Split().Select(i => Char.ToUpper(i[0]) + i.Substring(1))).Replace(" ", "");
        }

        /// <summary>
        /// Builds an underscore-separated time stamp down to milliseconds without zero padding, so
        /// its length varies.
        /// </summary>
        public static string GetTime_CPU()
        {
            string time1 = "";
            try
            {
                time1 = time1 + DateTime.Now.Hour.ToString();
                time1 = time1 + "_" + DateTime.Now.Hour.ToString();
                time1 = time1 + "_" + DateTime.Now.Minute.ToString();
                time1 = time1 + "_" + DateTime.Now.Second.ToString();
                time1 = time1 + "_" + DateTime.Now.Millisecond.ToString();
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "HelperC2Lib : GetTime_CPU() - " + ex.ToString());
            }
            return time1;
        }

        /// <summary>
        /// Reports a file's size in KB below 1024 KB and in MB otherwise, each rounded to two
        /// decimals; a missing file gives an empty string.
        /// </summary>
        public static string GetFileSize(string filePath)
        {
            string result = "";
            if (File.Exists(filePath))
            {
                // The KB value is rounded before the comparison, so 1536 bytes gives "1.5 KB";
                // string.Format uses the current culture's decimal separator.
                double size = Math.Round(Convert.ToDouble(new FileInfo(filePath).Length) / 1024, 2);
                if (size < 1024)
                {
                    result = string.Format("{0} KB", size);
                }
                else
                {
                    // MB is derived from the already rounded KB value.
                    result = string.Format("{0} MB", Math.Round(size / 1024, 2));
                }
            }
            return result;
        }

        /// <summary>
        /// Clears temporary data under the host's application data folder in stages, each
        /// controlled by a flag: test images, signal files and signal subfolders, temp report
        /// folders plus fixed log files and current-report files, and finally a second pass over
        /// the signal files. Single failed deletions are logged and skipped. It returns false only
        /// when an exception escapes the main block.
        /// </summary>
        public static bool DeleteAppTempFiles(bool IstempReportDelete = true, bool IstempFilesDelete = true, bool Istestimagedelete = true)
        {
            bool returnValue = true;
            try
            {
                string signalFolderPath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\";
                string tempReportPath = m_Host.AppDataFolder + "Report\\TempReport";
                string appdata = m_Host.AppDataFolder + "AppData\\";
                string testimagePath = FWAppObj.FWHost.DirSignalPath + "TestImage\\";
                // TempReport is created when missing so the listing below cannot fail for it;
                // SignalFiles and the AppData folder are not created, so if either is missing,
                // GetFiles throws, every flagged stage is skipped and the method returns false.
                if (!Directory.Exists(tempReportPath))
                    Directory.CreateDirectory(tempReportPath);
                // All listings are taken before anything is deleted, so the staged loops work from
                // these snapshots.
                string[] signalFiles = Directory.GetFiles(signalFolderPath);
                string[] mainFiles = Directory.GetFiles(appdata);
                string[] signalFolder = Directory.GetDirectories(signalFolderPath);
                string[] tempFolder = Directory.GetDirectories(tempReportPath);
                // Only top-level files in the test image folder are deleted; the folder and any
                // subfolders stay.
                if (Istestimagedelete)
                {
                    if (Directory.Exists(testimagePath))
                    {
                        string[] testfiles = Directory.GetFiles(testimagePath);
                        if (testfiles.Length != 0)
                        {
                            for (int i = 0; i < testfiles.Length; i++)
                            {
                                try
                                {
                                    File.Delete(testfiles[i]);
                                }
                                catch (Exception ex)
                                {
                                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() - SignalFiles:\n", ex);
                                }
                            }
                        }
                    }
                }
                // signalFiles and signalFolder are reused as scratch variables from here on, so
                // their original listings are no longer available after these loops.
                if (IstempFilesDelete)
                {
                    for (int i = 0; i < signalFiles.Length; i++)
                    {
                        try
                        {
                            File.Delete(signalFiles[i]);
                        }
                        catch (Exception ex)
                        {
                            m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() - SignalFiles:\n", ex);
                        }
                    }
                    // Each signal subfolder loses its own files and is then removed with a
                    // non-recursive Directory.Delete, which throws if the subfolder still has
                    // nested folders or undeleted files; that failure is logged and the loop moves
                    // on.
                    for (int i = 0; i < signalFolder.Length; i++)
                    {
                        try
                        {
                            signalFiles = Directory.GetFiles(signalFolder[i]);
                            for (int j = 0; j < signalFiles.Length; j++)
                            {
                                try
                                {
                                    File.Delete(signalFiles[j]);
                                }
                                catch (Exception ex)
                                {
                                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() - Signal Folder Files:\n", ex);
                                }
                            }

                            try
                            {
                                Directory.Delete(signalFolder[i]);
                            }
                            catch (Exception ex)
                            {
                                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() - Signal Folder Folders:\n", ex);
                            }
                        }
                        catch (Exception ex)
                        {
                            m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFolders() - Signal Folder :\n", ex);
                        }
                    }
                }
                // Each entry in TempReport is cleared down through three folder levels, then its
                // own files are deleted and the entry is removed recursively.
                if (IstempReportDelete)
                {

                    for (int i = 0; i < tempFolder.Length; i++)
                    {
                        try
                        {
                            signalFiles = Directory.GetFiles(tempFolder[i]);
                            signalFolder = Directory.GetDirectories(tempFolder[i]);
                            for (int j = 0; j < signalFolder.Length; j++)
                            {
                                string[] temp2 = Directory.GetDirectories(signalFolder[j]);
                                for (int k = 0; k < temp2.Length; k++)
                                {
                                    string[] temp3 = Directory.GetFiles(temp2[k]);
                                    for (int l = 0; l < temp3.Length; l++)
                                    {
                                        try
                                        {
                                            File.Delete(temp3[l]);
                                        }
                                        catch (Exception ex)
                                        {
                                            m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() - Temp Report Folder Files:\n", ex);
                                        }
                                    }
                                    temp3 = Directory.GetDirectories(temp2[k]);
                                    for (int m = 0; m < temp3.Length; m++)
                                    {
                                        try
                                        {
                                            Directory.Delete(temp3[m], true);
                                        }
                                        catch (Exception ex)
                                        {
                                            m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() - Temp Report Folder Fils1:\n", ex);
                                        }
                                    }
                                    // These two recursive deletes have no try of their own, so a
                                    // failure abandons the rest of the current TempReport entry
                                    // and drops to its outer catch.
                                    Directory.Delete(temp2[k], true);

                                }
                                Directory.Delete(signalFolder[j], true);
                            }
                            for (int j = 0; j < signalFiles.Length; j++)
                            {
                                try
                                {
                                    File.Delete(signalFiles[j]);
                                }
                                catch (Exception ex)
                                {
                                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() - Signal Folder Files1:\n", ex);
                                }
                            }

                            try
                            {
                                Directory.Delete(tempFolder[i], true);
                            }
                            catch (Exception ex)
                            {
                                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() - Signal Folder Folders1:\n", ex);
                            }
                        }
                        catch (Exception ex)
                        {
                            m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFolders() - Signal Folder :\n", ex);
                        }
                    }
                    // Fixed log files and the raw measurement CSV are deleted only when they
                    // exist; one failed delete skips the rest of this group.
                    string debuglogger = m_Host.AppDataFolder + "LogFiles\\packetData.log";
                    string packetlogger = m_Host.AppDataFolder + "LogFiles\\PacketPhaseData.log";
                    string debugloggerr = m_Host.AppDataFolder + "LogFiles\\DebugLogger.log";
                    string SSFilePath = m_Host.AppDataFolder + "LogFiles\\SSvalue.log";
                    string currentFolderPath = m_Host.AppDataFolder + "Report\\CurrentReport\\";
                    string MeasurementRawValues = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\MeasurementRawValues.csv";
                    try
                    {

                        if (File.Exists(debuglogger))
                            File.Delete(debuglogger);
                        if (File.Exists(packetlogger))
                            File.Delete(packetlogger);
                        if (File.Exists(packetlogger))
                            File.Delete(packetlogger);
                        if (File.Exists(SSFilePath))
                            File.Delete(SSFilePath);
                        if (File.Exists(MeasurementRawValues))
                            File.Delete(MeasurementRawValues);
                    }
                    catch (Exception ex)
                    {
                        m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFolders() - Debuglogger, packetdatalog, packetphaselog:\n", ex);
                    }
                    // Only files directly inside CurrentReport are deleted, and their failures are
                    // ignored without logging.
                    if (Directory.Exists(currentFolderPath))
                    {
                        string[] filesa = Directory.GetFiles(currentFolderPath);

                        for (int i = 0; i < filesa.Length; i++)
                        {
                            try
                            {
                                if (File.Exists(filesa[i]))
                                    File.Delete(filesa[i]);
                            }
                            catch (Exception yex)
                            {

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when a listing at the start fails or an exception escapes a stage; later
                // stages are skipped, but the signal-file pass below still runs.
                returnValue = false;
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() ", ex);
            }
            // Runs regardless of the flags and of earlier failures, deleting top-level files in
            // SignalFiles again.
            try
            {
                string usbpdSignalFilePath = m_Host.AppDataFolder + @"SignalFiles\";

                string[] usbpdsignal = Directory.GetFiles(usbpdSignalFilePath);

                for (int i = 0; i < usbpdsignal.Length; i++)
                {
                    try
                    {
                        File.Delete(usbpdsignal[i]);
                    }
                    catch (Exception ex)
                    {
                        m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() - Signal files2:\n", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppModule : USBPDModule : DeleteAppTempFiles() -> signal files2 ", ex);
            }
            return returnValue;
        }
        /// <summary>
        /// Recursively deletes a folder tree: files first, then subfolders, then the folder itself;
        /// every error is swallowed.
        /// </summary>
        public static bool DeletDirectory(string strDirectoryLoc)
        {
            bool returnValue = false;
            try
            {
                string[] files = Directory.GetFiles(strDirectoryLoc);
                string[] folders = Directory.GetDirectories(strDirectoryLoc);
                for (int i = 0; i < files.Length; i++)
                {
                    try
                    {
                        File.Delete(files[i]);
                    }
                    catch (Exception exd)
                    {
                    }
                }
                if (folders.Length != 0)
                {
                    for (int i = 0; i < folders.Length; i++)
                    {
                        // The recursive call's result is ignored; a subfolder left behind makes
                        // the final delete of this folder throw, and the method then returns
                        // false.
                        DeletDirectory(folders[i]);
                    }
                }
                // Returns true when this step does not throw, including when the folder has
                // already gone; a path that cannot be listed returns false.
                try
                {
                    if (Directory.Exists(strDirectoryLoc))
                        Directory.Delete(strDirectoryLoc);
                    returnValue = true;
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ext)
            {
            }
            return returnValue;
        }
        /// <summary>
        /// Waits by spinning on the wall clock, keeping a CPU core busy for the whole delay; a
        /// system clock change while waiting lengthens or shortens the wait, and a zero or negative
        /// delay returns almost at once.
        /// </summary>
        public static void TimerDelay(int DelayInMilliSec)
        {
            DateTime tnow = DateTime.Now;
            DateTime tdelay = tnow.Add(new TimeSpan(0, 0, 0, 0, DelayInMilliSec));
            while (tdelay >= DateTime.Now)
            {
            }
        }

        /// <summary>
        /// Serialises each 32-bit value as four bytes, least significant first, so 0x12345678
        /// becomes 78 56 34 12; a null list is caught and gives an empty list.
        /// </summary>
        public static List<byte> ConvertUNITtoBYTE(List<uint> dataobjs)
        {
            List<byte> bodydata = new List<byte>();
            try
            {
                for (int i = 0; i < dataobjs.Count; i++)
                {
                    bodydata.Add((byte)(dataobjs[i] & 0xFF));   //LSB
                    bodydata.Add((byte)((dataobjs[i] >> 8) & 0xFF));
                    bodydata.Add((byte)((dataobjs[i] >> 16) & 0xFF));
                    bodydata.Add((byte)((dataobjs[i] >> 24) & 0xFF));  //MSB
                }
            }
            catch (Exception)
            {
            }
            return bodydata;
        }

        /// <summary>
        /// Inverting and adding one is arithmetic negation, so 5 gives -5; int.MinValue maps to
        /// itself because the addition wraps.
        /// </summary>
        public static int TwosCompliement(int inum)
        {
            int stwoComp = 0;
            stwoComp = ~inum;
            stwoComp = stwoComp + 1;
            return stwoComp;
        }

        /// <summary>
        /// Reads the byte as a signed 8-bit value: values below 0x80 are returned as is, and for
        /// the rest the magnitude is recovered and negated, so 0xFF gives -1 and 0x80 gives -128.
        /// </summary>
        public static int ConvertTwosComplementByteToInteger(this byte rawValue)
        {
            if ((rawValue & 0x80) == 0)
            {
                return rawValue;
            }
            //Computer two's complement and return negative value
            return ((((byte)~(rawValue - 1)) * -1));
        }

        /// <summary>
        /// Treats value as a negative number of bitWidth bits and returns it as a negative int:
        /// 0xFE with width 8 masks to 0xFE, inverts to 0x01, adds one to magnitude 2 and returns
        /// -2. The result is negated whatever the sign bit, so 0x02 gives -254, and 0 gives 0.
        /// </summary>
        public static int GetTwosComplement(int value, int bitWidth)
        {
            int mask = (1 << bitWidth) - 1;
            value = value & mask;
            int inverted = ~value & mask;
            int magnitude = (inverted + 1) & mask;
            return magnitude * -1;
        }

        /// <summary>
        /// Reads eight bits of idata from bit offset downwards as a binary fraction with weights
        /// 1/2, 1/4 down to 1/256; 0xC0 with offset 7 gives 0.5 + 0.25 = 0.75. Positions below bit
        /// 0 give a negative shift count, which C# masks to a large shift, so those bits contribute
        /// 0.
        /// </summary>
        public static double getBianryfraction(byte idata, int offset)
        {
            double rtnData = 0;
            int counter = offset;
            for (int i = 0; i < 8; i++)
            {
                byte bindata = (byte)((idata >> counter) & 0x01);
                rtnData = rtnData + (bindata / Math.Pow(2.0, offset + 1 - counter));
                counter--;
            }
            return rtnData;
        }
        public static string getManufacturerAndModelNameSuffix(string manufacturer, string model)
        {
            // Each non-empty part gets a leading underscore, so "A" and "B" give "_A_B" and two
            // empty strings give ""; a null part is not equal to "" and contributes a lone
            // underscore.
            string suffix = (manufacturer != "" ? "_" + manufacturer : "") + (model != "" ? "_" + model : "");
            return suffix;
        }

        /// <summary>
        /// Produces two-digit upper-case hex bytes separated by spaces, e.g. "0A FF 10"; any
        /// exception gives an empty string.
        /// </summary>
        public static string GetStringFromBytes(List<byte> Bytelist)
        {
            string bytes = "";
            try
            {
                bytes = BitConverter.ToString(Bytelist.ToArray(), 0).Replace("-", " ");
            }
            catch (Exception ex)
            {
            }
            return bytes;
        }

        /// <summary>
        /// Parses hex text into bytes after removing all spaces and regrouping into two-character
        /// pairs, so "0A1 B" is read as 0A 1B. With an odd number of characters the final single
        /// character becomes its own byte.
        /// </summary>
        public static List<byte> String2ByteList(this string String_List)
        {
            List<byte> bdata = new List<byte>();
            try
            {
                if (String_List != "")
                {
                    string str = String_List.Replace(" ", "");
                    StringBuilder dataStr = new StringBuilder();
                    for (int i = 0; i < str.Length; i++)
                    {
                        // A space is inserted before every even index except the first, which is
                        // what produces the pairs that Split separates below.
                        if (i != 0 && i % 2 == 0)
                            dataStr.Append(' ');
                        dataStr.Append(str[i]);
                    }
                    string tmp = dataStr.ToString();
                    string[] strBytes = tmp.Split(' ');
                    for (int i = 0; i < strBytes.Length; i++)
                    {
                        // A pair that is not valid hex throws; the catch logs it and returns the
                        // bytes parsed before that pair.
                        bdata.Add(Convert.ToByte(strBytes[i], 16));
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "QIengine : String2ByteList() -> ", ex);
            }
            return bdata;
        }
        /// <summary>
        /// Replacing each dash with " 0x" puts the prefix on every byte except the first, e.g. "0A
        /// 0xFF"; the result is also written to the debug log.
        /// </summary>
        public static string convertBytesToString(byte[] tempBytes)
        {
            string hex = BitConverter.ToString(tempBytes, 0, tempBytes.Length);
            hex = hex.Replace("-", " 0x");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, hex);
            return hex;
        }

        /// <summary>
        /// Produces "0x"-prefixed two-digit hex bytes, each followed by a space, so the text ends
        /// with a trailing space. The method contains no await, so it runs synchronously on the
        /// calling thread and the returned task is already complete.
        /// </summary>
        public static async Task<StringBuilder> BytesToStringInHexFormat(List<byte> bufData)
        {
            StringBuilder sdata = new StringBuilder();
            try
            {
                for (int j = 0; j < bufData.Count; j++)
                {
                    sdata.Append("0x" + bufData[j].ToString("X").ToUpper().PadLeft(2, '0') + " ");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return sdata;
        }

        public static string GetOrdinal(this int number)
        {
            try
            {
                // 11, 12 and 13 take "th" before the last-digit rule; other numbers go by their
                // last digit, so 21 gives "21st" and 111 gives "111st", while negative numbers
                // always get "th" because their remainder is zero or negative.
                if (number >= 11 && number <= 13)
                {
                    return number.ToString() + "th";
                }

                switch (number % 10)
                {
                    case 1:
                        return number.ToString() + "st";
                    case 2:
                        return number.ToString() + "nd";
                    case 3:
                        return number.ToString() + "rd";
                    default:
                        return number.ToString() + "th";
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
                return String.Empty;
            }
        }
        /// <summary>
        /// Describes the method that called this one as "assembly -&gt; class -&gt; method", using
        /// stack frame 1; when an exception with a message is given, its type and message are
        /// appended after "=&gt; EXCEPTION". Passing null just yields the caller's location.
        /// </summary>
        public static string GetCurrentClassMethodName(this Exception exceptionMsg)
        {
            string ClassMethodName = string.Empty;
            try
            {
                // Get the calling method
                var method = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod();

                // Get the method name 
                var methodName = method.Name;

                // Get the class name, from the reflected type
                var className = method.ReflectedType.Name;

                // Get the assembly name,
                var assemblyInfo = method.Module.Assembly;
                var assemblyName = assemblyInfo.GetName().Name;

                ClassMethodName = assemblyName + " -> " + className + " -> " + methodName;
                if (!string.IsNullOrEmpty(exceptionMsg?.Message))
                    ClassMethodName += $" => EXCEPTION - {exceptionMsg.GetType()} :: {exceptionMsg.Message}";
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, Ex.ToString());
            }
            return ClassMethodName;
        }

        /// <summary>
        /// Accepts a path only when it is shorter than maxLength characters; an empty or null name
        /// and an over-long path are logged and give false.
        /// </summary>
        public static bool VerifyFileLength(string fileName, int maxLength = 260)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, $"{GetCurrentClassMethodName(null)} -> File name cannot be null or empty.");
                    return false;
                }

                // The comparison is strict, so with the default a path of exactly 260 characters
                // is rejected.
                if (fileName.Length < maxLength)
                    return true;
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, $"{GetCurrentClassMethodName(null)} -> Input file path is too long which exceeds {maxLength} characters " + "\n try to shothen the file path name \n" + $"{fileName} - Path Length Obtained: {fileName.Length}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, GetCurrentClassMethodName(ex));
            }
            return false;
        }

        /// <summary>
        /// Appends the low NoOfBytes bytes of value, least significant first: 0x1234 with 3 bytes
        /// appends 34 12 00. The shift keeps the sign, so a negative value keeps supplying 0xFF
        /// bytes.
        /// </summary>
        public static void AddLSBToByteList(List<byte> byteList, long value, int NoOfBytes)
        {
            try
            {
                for (int i = 0; i < NoOfBytes; i++)
                {
                    byteList.Add(((byte)(value & 0xFF))); //LSB
                    value = value >> 8;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, GetCurrentClassMethodName(e));
            }
        }

        /// <summary>
        /// Decides whether a certification test applies in MPP test mode. MPP_TPR mode always
        /// passes, and any other mode besides MPP_TPT fails. In MPP_TPT with specification mode
        /// off, an MPP-family profile is checked against the expected profile, the current magnetic
        /// cover and the valid filter set; any other profile only needs its filter to match the
        /// expected one or fall in a fixed MPP filter set.
        /// </summary>
        public static bool VerifyMPPCertification(DutProfile _dutProfile = DutProfile.NONE, QIAppMode _certFilter = QIAppMode.NONE, DutProfile _expectedDutProfile = DutProfile.NONE, QIAppMode _expectedCertFilter = QIAppMode.NONE, CoilType _coilType = CoilType.Unknown, CoilType _expectedCoilType = CoilType.Unknown, MagneticCoverType _expectedCover = MagneticCoverType.None)
        {
            bool success = false;
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                {
                    // Specification mode is handled by VerifyBPPEPPCertification instead, so this
                    // method returns false there.
                    if (FWAppObj.FWHost.isQiSpecificationMode)
                    {
                        return success; // not supported
                    }
                    if (_dutProfile != DutProfile.NONE && (_dutProfile == DutProfile.MPP || _dutProfile == DutProfile.MPP15 || _dutProfile == DutProfile.MPP25))
                    {
                        var currentCover = MagneticCoverHelper.Current;
                        var dutProfileCondition = (_expectedDutProfile == DutProfile.NONE || _dutProfile == _expectedDutProfile);
                        var coverCondition = _expectedCover == MagneticCoverType.None || currentCover == _expectedCover;
                        var validCertFilters = GetValidCertFilters(_dutProfile, currentCover);
                        // This reduces to: true when no filter is given, when no filter is
                        // expected and the given one is valid for the profile and cover, or when
                        // the given filter equals the expected one. For example, with profile
                        // MPP15, no cover, no expected filter and filter MPP_V2_2, the MPP15 set
                        // contains it and the condition holds.
                        var certFilterCondition = (!(_certFilter != QIAppMode.NONE && (_expectedCertFilter != QIAppMode.NONE || !validCertFilters.Contains(_certFilter))) || (_certFilter == _expectedCertFilter));
                        success = dutProfileCondition && coverCondition && certFilterCondition;

                        // For these two filters a known coil type must also match: either it
                        // equals the expected coil, or no coil is expected and it is one of the
                        // three TPT coils listed.
                        if ((_certFilter == QIAppMode.MPP_V2_2_1 || _certFilter == QIAppMode.MPP_V2_3_1) && success && _coilType != CoilType.Unknown)
                        {
                            var tptMpp = new HashSet<CoilType> { CoilType.TPT_MPP1, CoilType.TPT_MPP4, CoilType.TPT_MPP4_Configuration_B };
                            success = (_coilType == _expectedCoilType) || (_expectedCoilType == CoilType.Unknown && tptMpp.Contains(_coilType));
                        }
                    }
                    else
                    {
                        // For NONE or non-MPP profiles, a test with no expected filter runs only
                        // for filters in this set; a test with an expected filter runs only when
                        // that exact filter is selected.
                        var invalidCodeCertFilters = new HashSet<QIAppMode> { QIAppMode.MPP, QIAppMode.MPP_V2_1, QIAppMode.MPP_V2_2_1, QIAppMode.MPP_V2_2, QIAppMode.MPP_V2_3_1 };
                        success = (_certFilter == _expectedCertFilter) || (_expectedCertFilter == QIAppMode.NONE && invalidCodeCertFilters.Contains(_certFilter));
                    }
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    success = true;
            }
            catch (System.Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, GetCurrentClassMethodName(ex)); }
            return success;
        }

        /// <summary>
        /// Returns the filters allowed for a profile; both the cover and the specification mode
        /// change the answer, and the table is rebuilt on every call.
        /// </summary>
        private static HashSet<QIAppMode> GetValidCertFilters(DutProfile profile, MagneticCoverType cover = MagneticCoverType.None)
        {
            // An MCPE or MCPM cover overrides the profile, so every profile gets the same
            // cover-constrained set.
            if (cover == MagneticCoverType.MCPE || cover == MagneticCoverType.MCPM)
            {
                HashSet<QIAppMode> constraintCertFilters = FWAppObj.FWHost.isQiSpecificationMode ? new HashSet<QIAppMode> {
                    QIAppMode.V_2_1, QIAppMode.V_2_2_1, QIAppMode.V_2_2, QIAppMode.V_2_3_1
                } : new HashSet<QIAppMode>
                                            {
                                             QIAppMode.MPP_V2_1, QIAppMode.MPP_V2_2_1, QIAppMode.MPP_V2_2, QIAppMode.MPP_V2_3_1
                                            };
                return constraintCertFilters;
            }
            var validCertFiltersSetByDUTProfile = new Dictionary<DutProfile, HashSet<QIAppMode>>
            {
                { DutProfile.MPP, FWAppObj.FWHost.isQiSpecificationMode ? new HashSet<QIAppMode> { QIAppMode.V_2_0_1, QIAppMode.V_2_1, QIAppMode.V_2_2_1, QIAppMode.V_2_2 } : new HashSet<QIAppMode> { QIAppMode.MPP, QIAppMode.MPP_V2_1, QIAppMode.MPP_V2_2_1, QIAppMode.MPP_V2_2  } },
                { DutProfile.BPP, new HashSet<QIAppMode> { QIAppMode.BPP_V1_3_3, QIAppMode.BPP_V_2_0_1, QIAppMode.V_1_3_3, QIAppMode.V_2_0_1, QIAppMode.V_2_1, QIAppMode.V_2_2_1, QIAppMode.V_2_2, QIAppMode.V_2_3_1 } },
                { DutProfile.EPP, new HashSet<QIAppMode> { QIAppMode.EPP_V1_3_3, QIAppMode.EPP_V_2_0_1, QIAppMode.V_1_3_3, QIAppMode.V_2_0_1, QIAppMode.V_2_1, QIAppMode.V_2_2_1, QIAppMode.V_2_2, QIAppMode.V_2_3_1 } },
                { DutProfile.MPP15, FWAppObj.FWHost.isQiSpecificationMode ? new HashSet<QIAppMode> { QIAppMode.V_2_2_1, QIAppMode.V_2_2, QIAppMode.V_2_3_1 } : new HashSet<QIAppMode> { QIAppMode.MPP_V2_2_1, QIAppMode.MPP_V2_2, QIAppMode.MPP_V2_3_1 } },
                { DutProfile.MPP25, FWAppObj.FWHost.isQiSpecificationMode ? new HashSet<QIAppMode> { QIAppMode.V_2_2_1, QIAppMode.V_2_2, QIAppMode.V_2_3_1 } : new HashSet<QIAppMode> { QIAppMode.MPP_V2_2_1, QIAppMode.MPP_V2_2, QIAppMode.MPP_V2_3_1 } }
            };
            // NONE and any profile not in the table give an empty set, so only an unset filter or
            // an exact expected match can pass for them.
            return validCertFiltersSetByDUTProfile.TryGetValue(profile, out var filters) ? filters : new HashSet<QIAppMode>();
        }

        /// <summary>
        /// Counterpart of VerifyMPPCertification for specification mode: outside MPP_TPT, or with
        /// specification mode off, it returns false. Any non-NONE profile, MPP included, goes
        /// through the same profile, cover and filter checks; with no profile, the filter must
        /// match the expected one or fall in a fixed set.
        /// </summary>
        public static bool VerifyBPPEPPCertification(DutProfile _dutProfile = DutProfile.NONE, QIAppMode _certFilter = QIAppMode.NONE, DutProfile _expectedDutProfile = DutProfile.NONE, QIAppMode _expectedCertFilter = QIAppMode.NONE, MagneticCoverType _expectedCover = MagneticCoverType.None)
        {
            bool success = false;
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                {
                    if (!FWAppObj.FWHost.isQiSpecificationMode)
                    {
                        return success;
                    }
                    if (_dutProfile != DutProfile.NONE)
                    {
                        var currentCover = MagneticCoverHelper.Current;
                        var dutProfileCondition = (_expectedDutProfile == DutProfile.NONE || _dutProfile == _expectedDutProfile);
                        var coverCondition = _expectedCover == MagneticCoverType.None || currentCover == _expectedCover;
                        var validCertFilters = GetValidCertFilters(_dutProfile, currentCover);
                        var certFilterCondition = (!(_certFilter != QIAppMode.NONE && (_expectedCertFilter != QIAppMode.NONE || !validCertFilters.Contains(_certFilter))) || (_certFilter == _expectedCertFilter));
                        success = dutProfileCondition && coverCondition && certFilterCondition;
                    }
                    else
                    {
                        var codeCertFilters = new HashSet<QIAppMode> { QIAppMode.V_1_3_3, QIAppMode.V_2_0_1, QIAppMode.V_2_1, QIAppMode.V_2_2_1, QIAppMode.V_2_2, QIAppMode.V_2_3_1 };

                        success = (_certFilter == _expectedCertFilter) || (_expectedCertFilter == QIAppMode.NONE && codeCertFilters.Contains(_certFilter));
                    }
                }
            }
            catch (System.Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, GetCurrentClassMethodName(ex)); }
            return success;
        }

        public static string EnsureNotNull(this string value) => value ?? string.Empty;


        /// <summary>
        /// Parses manufacturer codes given as hex tokens separated by commas or line breaks; each
        /// token may carry a 0x prefix and is cut to at most four hex digits. Empty input yields
        /// the fallback code 0x010E and writes it back to the project's tester configuration.
        /// </summary>
        public static List<uint> GetManufacturerCodefromdata(this string strprmc)
        {
            // These replacements run before the try, so a null string throws to the caller.
            strprmc = strprmc.Replace('\r', ',');
            strprmc = strprmc.Replace('\n', ',');
            List<uint> prmcCodes = new List<uint>();
            try
            {
                if (strprmc.Contains(','))
                {
                    var arr = strprmc.Split(',');
                    for (int i = 0; i < arr.Length; i++)
                    {
                        try
                        {
                            arr[i] = arr[i].Trim();
                            // A token containing "0x" keeps its first six characters (prefix plus
                            // four digits), otherwise its first four; Convert.ToUInt32 with base
                            // 16 accepts the prefix.
                            if (arr[i].Contains("0x"))
                            {
                                if (arr[i].Length > 6)
                                    arr[i] = arr[i].Substring(0, 6);
                            }
                            else
                            if (arr[i].Length > 4)
                                arr[i] = arr[i].Substring(0, 4);
                            // Empty tokens from doubled separators are skipped, and an invalid
                            // token is logged and skipped without stopping the others.
                            if (arr[i] != "")
                                prmcCodes.Add(Convert.ToUInt32(arr[i], 16));
                        }
                        catch (System.Exception ex)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, GetCurrentClassMethodName(null) + ex.Message);
                        }
                    }
                }
                else
                {
                    // In the single-value path, a prefixed value longer than six characters keeps
                    // the six characters after the prefix rather than the prefix plus four digits
                    // as in the list path.
                    if (strprmc.Contains("0x"))
                    {
                        if (strprmc.Length > 6)
                            strprmc = strprmc.Substring(2, 6);
                    }
                    else
                        if (strprmc.Length > 4)
                        strprmc = strprmc.Substring(0, 4);
                    try
                    {
                        // An empty value, or one that fails to parse, gets the fallback code so
                        // the list is never empty on this path.
                        if (strprmc != "")
                            prmcCodes.Add(Convert.ToUInt32(strprmc, 16));
                        else
                            prmcCodes.Add(0x010E);
                    }
                    catch (System.Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, GetCurrentClassMethodName(null) + ex.Message);
                        prmcCodes.Add(0x010E);
                    }
                    finally
                    {
                        // Runs only when the input was empty, so the fallback code is saved into
                        // the project's tester configuration as well as returned; a value that
                        // fails to parse also gets the fallback but is not saved.
                        if (string.IsNullOrEmpty(strprmc) && prmcCodes?.Count > 0)
                        {
                            TesterInputConfiguration currentProjectTesterConfiguration = AppController.projectConfiguration.TesterConfigurationModel;

                            // Codes above 0xFFFF are dropped before saving, and each saved code is
                            // written as "0x" plus at least four upper-case hex digits, joined by
                            // ", ".
                            prmcCodes = prmcCodes.Where(x => x <= 0xFFFF).ToList();

                            currentProjectTesterConfiguration.prmcCode = string.Join(", ", prmcCodes?.ConvertAll(x => "0x" + x.ToString("X").PadLeft(4, '0')));


                            AppController.projectConfiguration.SetTesterConfig(currentProjectTesterConfiguration);
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, GetCurrentClassMethodName(null) + ex.Message);
            }
            return prmcCodes;
        }
    }


}
