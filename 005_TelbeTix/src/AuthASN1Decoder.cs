/*
 * Turns the content bytes of ASN.1 values into display strings, with GetDecodedValue choosing the
 * decoder from a CertificateAsn1Type. Integers become decimal text and bit and octet strings
 * become uppercase hex. Object identifiers become dotted arcs, and character types are read as
 * UTF-8, ASCII or big-endian UTF-16. Both time types share one path: the bytes become characters,
 * ExtractDateTime splits off a Z, a numeric offset or a fraction, and the remaining digits are
 * parsed by their count as a two- or four-digit-year layout. The class keeps no state besides four
 * format strings.
 */
using AppFrameWork;
using System;
using System.Linq;
using System.Numerics;
using System.Text;

namespace TelbeTix
{
    public class AuthASN1Decoder
    {
        #region Constructor

        public AuthASN1Decoder()
        {

        }

        #endregion

        #region Decoding

        /// <summary>
        /// An empty body yields the text "NULL" before the type is looked at, so only a NULL type
        /// carrying bytes reaches the null return. Types not listed also give "NULL".
        /// </summary>
        public String GetDecodedValue(byte[] Rawdata, CertificateAsn1Type asnType)
        {
            if (Rawdata.Length == 0)
            {
                return "NULL";
            }
            switch (asnType)
            {
                case CertificateAsn1Type.BOOLEAN:
                    return GetASN1Boolean(Rawdata).ToString();
                case CertificateAsn1Type.INTEGER:
                    return DecodeInteger(Rawdata);
                case CertificateAsn1Type.BITSTRING:
                    return DecodeBitString(Rawdata);
                case CertificateAsn1Type.OCTETSTRING:
                    return DecodeOctetString(Rawdata);
                case CertificateAsn1Type.NULL:
                    return null;
                case CertificateAsn1Type.OBJECTIDENTIFIER:
                    return DecodeObjectIdentifier(Rawdata);
                case CertificateAsn1Type.UTF8String:
                // ASN1_NULL is read as UTF-8 text here, the same as UTF8String.
                case CertificateAsn1Type.ASN1_NULL:
                    return Encoding.UTF8.GetString(Rawdata);
                case CertificateAsn1Type.NumericString:
                // These five character types are decoded as ASCII, one byte per character, so any
                // byte above 0x7F comes out as '?'.
                case CertificateAsn1Type.printableString:
                case CertificateAsn1Type.T61String:
                case CertificateAsn1Type.VideotexString:
                case CertificateAsn1Type.IA5String:
                    return Encoding.ASCII.GetString(Rawdata);
                case CertificateAsn1Type.UTCtime:
                    return DecodeUtcTime(Rawdata);
                case CertificateAsn1Type.BMPString:
                    return DecodeASN1BMPstring(Rawdata);
                case CertificateAsn1Type.generalizedTime:
                    return DecodeGeneralizedTime(Rawdata);
                default:
                    return "NULL";
            }
        }

        /// <summary>
        /// Only the first content byte counts, and any nonzero value is true, so both 0xFF and 0x01
        /// read as true. An empty array gives false.
        /// </summary>
        public Boolean GetASN1Boolean(byte[] value)
        {
            Boolean _res = false;
            if (value.Length == 0)
                return _res;
            if (value[0] > 0) _res = true;
            return _res;
        }

        /// <summary>
        /// ASN.1 integers are big-endian two's complement while BigInteger takes little-endian
        /// bytes, so the array is reversed first: {0x00,0x80} becomes 128 and {0xFF} becomes -1.
        /// </summary>
        public String DecodeInteger(byte[] value)
        {
            return new BigInteger(Enumerable.Reverse(value).ToArray()).ToString();
        }

        /// <summary>
        /// getCount here always equals the array length, so the loop covers every byte after the
        /// first. That leading byte holds the unused-bit count, which is skipped rather than
        /// applied, so {0x00,0xAB,0x0C} gives "AB0C".
        /// </summary>
        public String DecodeBitString(byte[] value)
        {
            //the first byte is the count of remainded bits
            int count = getCount(value.Length, 0, value.Length);
            StringBuilder str = new StringBuilder();
            for (int i = 1; i < count; i++)
            {
                byteToHexOctet(str, value[i], true);
            }
            return str.ToString();
        }

        /// <summary>
        /// Every byte becomes two uppercase hex digits with no separator, e.g. {0x0A,0xFF} gives
        /// "0AFF".
        /// </summary>
        public String DecodeOctetString(byte[] value)
        {
            int count = getCount(value.Length, 0, value.Length);
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                byteToHexOctet(str, value[i], true);
            }
            return str.ToString();
        }

        /// <summary>
        /// The first byte packs two arcs as 40*X+Y, and each later arc is base-128 with the high
        /// bit marking that more bytes follow. For 2A 86 48 this gives 42/40=1 and 42%40=2, then
        /// (6&lt;&lt;7)+0x48=840, so "1.2.840".
        /// </summary>
        public String DecodeObjectIdentifier(byte[] value)
        {
            StringBuilder sb = new StringBuilder();
            // state is zero only for the first byte; the later increments just keep it nonzero.
            int state = 0;
            for (int i = 0; i < value.Length; ++i)
            {
                int current = i;
                if (state == 0)
                {
                    sb.Append(value[current] / 40);
                    sb.Append("." + value[current] % 40);

                    state += 1;
                }
                else
                {
                    BigInteger val = 0;
                    bool cont;
                    // Advancing both i and current consumes the continuation bytes, so the outer
                    // loop resumes after the arc. A last byte that still has the high bit set
                    // makes the read run past the array and throw.
                    do
                    {
                        val <<= 7;
                        val += (BigInteger)(value[current] & 0x7f);
                        cont = (value[current] & 0x80) > 0;
                        if (cont)
                        {
                            state++;
                            i++;
                            current++;
                        }
                    } while (cont);
                    sb.Append("." + val.ToString());
                    state++;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The zone found by DecodeDateTime is dropped and any fraction is not printed. The output
        /// layout is the one ConvertASN1Bytes.EncodeGeneric parses for time types.
        /// </summary>
        public String DecodeUtcTime(byte[] value)
        {
            DateTime time;
            TimeZoneInfo zone;
            time = DecodeDateTime(value, out zone);
            return time.ToString("yyyy.MM.dd HH:mm:ss");
        }

        /// <summary>
        /// Same path as DecodeUtcTime: the digit count, not the tag, decides whether the year has
        /// two or four digits.
        /// </summary>
        public String DecodeGeneralizedTime(byte[] value)
        {
            DateTime time;
            TimeZoneInfo zone;
            time = DecodeDateTime(value, out zone);
            return time.ToString("yyyy.MM.dd HH:mm:ss");
        }

        /// <summary>
        /// BMPString stores two bytes per character, most significant byte first, hence
        /// BigEndianUnicode.
        /// </summary>
        public String DecodeASN1BMPstring(byte[] value)
        {
            return Encoding.BigEndianUnicode.GetString(value);
        }

        /// <summary>
        /// b must be 0–15: 0–9 map to '0'–'9' and 10–15 to letters, e.g. 11 gives 'B' or 'b'.
        /// </summary>
        private char byteToHexChar(int b, bool forceUpperCase)
        {
            return (char)(b < 10 ? b + '0' : (forceUpperCase ? b + 'A' - 10 : b + 'a' - 10));
        }


        /// <summary>
        /// The high nibble is appended first, so 0x3C appends "3C".
        /// </summary>
        private void byteToHexOctet(StringBuilder sb, Byte b, bool forceUpperCase)
        {
            sb.Append(byteToHexChar((b >> 4) & 15, forceUpperCase));
            sb.Append(byteToHexChar(b & 15, forceUpperCase));
        }

        /// <summary>
        /// Returns count unless it is zero or runs past size from start, in which case it returns
        /// the rest from start. With start 0 and count equal to size it returns size.
        /// </summary>
        private int getCount(int size, int start, int count)
        {
            return (((count == 0) || (start + count > size)) ? size - start : count);
        }

        /// <summary>
        /// Each byte becomes the char with the same code, so ASCII digits, 'Z', '+', '-' and '.'
        /// come through unchanged.
        /// </summary>
        private DateTime DecodeDateTime(byte[] timevalues, out TimeZoneInfo zone)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < timevalues.Length; i++)
                sb.Append(Convert.ToChar(timevalues[i]));
            DateTime t = ExtractDateTime(sb.ToString(), out zone);
            return t;
        }
        /// <summary>
        /// zone starts as Greenwich and changes only when a numeric offset is found. Any 'Z', in
        /// either case, sends the text to DecodeZulu by its position. Otherwise the offset and
        /// fraction positions are found first, because DecodeDateTime needs both to know where the
        /// digits end.
        /// </summary>
        private DateTime ExtractDateTime(string strValue, out TimeZoneInfo zone)
        {
            zone = GreenwichZone();
            if (strValue.ToUpper().Contains("Z"))//zulu
            {
                int zIndex = strValue.ToUpper().IndexOf('Z');
                return DecodeZulu(strValue, zIndex);
            }
            else
            {
                int h, m, t, msIndex;

                bool shifted = DecodeZoneShift(strValue, out h, out m, out t);
                int ms = DecodeMilliseconds(strValue, t, out msIndex);
                DateTime tm = DecodeDateTime(strValue, msIndex, t);
                // DecodeZoneShift negates the offset, so adding it turns local time into UTC:
                // "050102153000+0200" parses to 15:30, and adding -2 hours gives 13:30.
                if (shifted)
                {
                    // BindZone receives the negated offset, e.g. -2 for "+0200".
                    zone = BindZone(h, m);
                    tm = tm.AddHours(h);
                    tm = tm.AddMinutes(m);
                }
                // The fraction is added last, after the offset, as a whole number of milliseconds.
                tm = tm.AddMilliseconds(ms);
                return tm;
            }
        }

        /// <summary>
        /// The Z position identifies the layout: 12 and 16 are two-digit-year forms without and
        /// with a three-place fraction, and 14 and 18 are the four-digit-year ones. Any other
        /// position throws ArgumentException.
        /// </summary>
        private DateTime DecodeZulu(string strValue, int zoneDelimiter)
        {
            switch (zoneDelimiter)
            {
                case 12:
                    {
                        return ParseExactUtc(strValue.Replace("Z", null), UTCFormat);
                    }
                case 16:
                    {
                        return ParseExactUtc(strValue.Replace("Z", null), UTCPreciseFormat);
                    }
                case 14:
                    {
                        return DateTime.ParseExact(strValue.Replace("Z", null), GtFormat, null);
                    }
                case 18:
                    {
                        return DateTime.ParseExact(strValue.Replace("Z", null), GtPreciseFormat, null);
                    }
                default:
                    {
                        throw new ArgumentException("Time zone suffix is not valid.");
                    }
            }
        }

        /// <summary>
        /// With no dot it returns 0 and sets msDelimiter to -1. Otherwise the digits between the
        /// dot and the offset, or the end, are parsed as an integer, so ".123" gives 123 and ".5"
        /// gives 5.
        /// </summary>
        private int DecodeMilliseconds(string strValue, int zoneDelimiter, out int msDelimiter)
        {
            msDelimiter = -1;
            if (!strValue.Contains("."))
            {
                return 0;
            }
            msDelimiter = strValue.IndexOf('.');
            int length = zoneDelimiter > 0 ? zoneDelimiter - msDelimiter - 1 : strValue.Length - msDelimiter - 1;
            return int.Parse(strValue.Substring(msDelimiter + 1, length));
        }

        /// <summary>
        /// Takes the first '+', or else the first '-', and reads the sign with two hour digits,
        /// then two minute digits if any follow, returning both negated. "+0530" gives -5 and -30,
        /// and "-0800" gives 8 and 0. With neither sign all outputs are 0 and it returns false.
        /// </summary>
        private bool DecodeZoneShift(string strValue, out int hours, out int minutes, out int delimiterIndex)
        {
            if (strValue.Contains('+'))
            {
                delimiterIndex = strValue.IndexOf('+');
                hours = -int.Parse(strValue.Substring(delimiterIndex, 3));
            }
            else if (strValue.Contains('-'))
            {
                delimiterIndex = strValue.IndexOf('-');
                hours = -int.Parse(strValue.Substring(delimiterIndex, 3));
            }
            else
            {
                delimiterIndex = minutes = hours = 0;
                return false;
            }
            minutes = strValue.Length > delimiterIndex + 3 ? (strValue[delimiterIndex] == '+' ? -1 : 1) * int.Parse(strValue.Substring(delimiterIndex + 3, 2)) : 0;
            return true;
        }

        /// <summary>
        /// Keeps the digits before the fraction dot when the dot precedes the offset or there is no
        /// offset, otherwise the digits before the offset; 0 or -1 mean absent. Only 12 digits
        /// (two-digit year) or 14 (four-digit year) are accepted, and anything else throws.
        /// </summary>
        private DateTime DecodeDateTime(string strValue, int msDelimiter, int zoneDelimiter)
        {
            string cutValue;
            if (msDelimiter > 0 && (zoneDelimiter <= 0 || msDelimiter < zoneDelimiter))
            {
                cutValue = strValue.Substring(0, msDelimiter);
            }
            else if (zoneDelimiter > 0)
            {
                cutValue = strValue.Substring(0, zoneDelimiter);
            }
            else
            {
                cutValue = strValue;
            }
            switch (cutValue.Length)
            {
                case 12:
                    {
                        return ParseExactUtc(cutValue, UTCFormat);
                    }
                case 14:
                    {
                        return DateTime.ParseExact(cutValue, GtFormat, null);
                    }
                default:
                    {
                        throw new ArgumentException("Time zone suffix is not valid.");
                    }
            }
        }
        /// <summary>
        /// A parsed year before 1950 is moved on a century, so a two-digit year that the current
        /// culture's calendar places at 1935 becomes 2035. Years from 1950 on stay as parsed.
        /// </summary>
        private DateTime ParseExactUtc(string strValue, string format)
        {
            DateTime date = DateTime.ParseExact(strValue, format, null);
            if (date.Year < 1950)
            {
                date = date.AddYears(100);
            }
            return date;
        }
        /// <summary>
        /// Returns the first system zone whose base offset has exactly these hours and minutes.
        /// When none matches it falls back to Greenwich.
        /// </summary>
        private TimeZoneInfo BindZone(int hours, int minutes)
        {
            foreach (TimeZoneInfo zone in
                TimeZoneInfo.GetSystemTimeZones().Where(zone => zone.BaseUtcOffset.Hours == hours && zone.BaseUtcOffset.Minutes == minutes))
                return zone;

            return GreenwichZone();
        }

        /// <summary>
        /// The Windows zone id is unknown on other systems; UTC stands for it there.
        /// </summary>
        private TimeZoneInfo GreenwichZone()
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById("Greenwich Standard Time");
            }
            catch (TimeZoneNotFoundException)
            {
                return TimeZoneInfo.Utc;
            }
        }


        /// <summary>
        /// The two-digit-year layouts serve UTCTime and the four-digit ones generalized time. The
        /// .FFF variants take a fraction of up to three places after a dot.
        /// </summary>
        private string UTCFormat = "yyMMddHHmmss";
        private string UTCPreciseFormat = "yyMMddHHmmss.FFF";
        private string GtFormat = "yyyyMMddHHmmss";
        private string GtPreciseFormat = "yyyyMMddHHmmss.FFF";

        #endregion
    }

}
