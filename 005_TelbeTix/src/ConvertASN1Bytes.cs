/*
 * Builds ASN.1 content bytes from text values, mirroring AuthASN1Decoder; EncodeGeneric turns any
 * value into an invariant-culture string and routes it by CertificateAsn1Type. Integers become
 * big-endian two's complement, hex text becomes bit or octet string bytes, dotted identifiers are
 * packed in base-128, and times are written as ASCII digits ending in Z. Most paths return only
 * the content. GeneralString and unlisted types go through EncodeRawbytes, which puts a tag and a
 * DER-style length in front.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace TelbeTix
{
    public class ConvertASN1Bytes
    {
        public ConvertASN1Bytes()
        {

        }
        /// <summary>
        /// Time strings must match "yyyy.MM.dd HH:mm:ss", the layout AuthASN1Decoder prints, or
        /// ParseExact throws FormatException. Only the last two cases return a tag and length with
        /// the content: GeneralString uses tag 27, and unlisted types use the enum's numeric value
        /// as the tag byte.
        /// </summary>
        public byte[] EncodeGeneric(CertificateAsn1Type Asn1type, object fieldValue)
        {
            string value = Convert.ToString(fieldValue, CultureInfo.InvariantCulture);
            switch (Asn1type)
            {
                case CertificateAsn1Type.BOOLEAN:
                    return EncodeBoolean(value);
                case CertificateAsn1Type.INTEGER:
                    return EncodeInteger(value);
                case CertificateAsn1Type.BITSTRING:
                    return EncodeBitString(value);
                case CertificateAsn1Type.OCTETSTRING:
                    return EncodeOctetString(value);
                case CertificateAsn1Type.OBJECTIDENTIFIER:
                    return EncodeObjectIdentifier(value);
                case CertificateAsn1Type.PrintableString:
                // PrintableString is encoded as UTF-8, the same as UTF8String.
                case CertificateAsn1Type.UTF8String:
                    return EncodeUTF8String(value);
                case CertificateAsn1Type.UTCtime:
                    DateTime parsedDate = DateTime.ParseExact(value, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
                    return EncodeUTCTime(parsedDate);
                case CertificateAsn1Type.generalizedTime:
                    DateTime parsedDateGT = DateTime.ParseExact(value, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
                    return EncodeGeneralizedTime(parsedDateGT);
                case CertificateAsn1Type.GeneralString:
                    return EncodeRawbytes(Encoding.UTF8.GetBytes(value), 27);
                default:
                    return EncodeRawbytes(Encoding.UTF8.GetBytes(value), (byte)Asn1type);
            }
        }
        /// <summary>
        /// "TRUE" in any case gives 0xFF and anything else gives 0x00, which the decoder reads back
        /// as true and false.
        /// </summary>
        public byte[] EncodeBoolean(string strValue)
        {
            List<byte> _bytes = new List<byte>();
            if (strValue.ToUpper() == "TRUE")
                _bytes.Add(0xff);
            else
                _bytes.Add(0);
            return _bytes.ToArray();
        }

        /// <summary>
        /// ToByteArray is little-endian two's complement, so reversing gives the big-endian form:
        /// 128 becomes {0x00,0x80} and -1 becomes {0xFF}. Non-numeric text throws.
        /// </summary>
        public byte[] EncodeInteger(string strValue)
        {
            BigInteger val = BigInteger.Parse(strValue);
            byte[] res = Enumerable.Reverse(val.ToByteArray()).ToArray();
            return res;
        }

        /// <summary>
        /// The leading 0x00 says no bits of the last byte are unused. If the hex is malformed,
        /// DecodeHexToBinary returns null and AddRange throws ArgumentNullException.
        /// </summary>
        public byte[] EncodeBitString(string strValue)
        {
            List<byte> _res = new List<byte>();
            _res.Add(0x00);
            _res.AddRange(DecodeHexToBinary(strValue));
            return _res.ToArray();
        }

        /// <summary>
        /// Uses the same hex parsing without the prefix byte, so malformed hex also throws here.
        /// </summary>
        public byte[] EncodeOctetString(string strValue)
        {
            // no need to count qnuber of bytes octets
            List<byte> _res = new List<byte>();
            _res.AddRange(DecodeHexToBinary(strValue));
            return _res.ToArray();
        }
        /// <summary>
        /// Returns an empty array for fewer than three arcs, a first arc above 2, a second above
        /// 39, or any arc that fails to parse. Otherwise the first two arcs share one byte, 40*X+Y,
        /// and each later arc is split into 7-bit groups, most significant first, with 0x80 on all
        /// but the last; 1.2.840 gives 2A 86 48.
        /// </summary>
        public byte[] EncodeObjectIdentifier(string strvalue)
        {
            List<byte> _res = new List<byte>();
            Oid OI = new Oid(strvalue);
            string[] strParts = OI.Value.Split('.');
            if (strParts.Length < 3)
                return _res.ToArray();
            List<BigInteger> values = new List<BigInteger>();
            for (int i = 0; i < strParts.Length; i++)
            {
                try
                {
                    BigInteger val = BigInteger.Parse(strParts[i]);
                    if ((i == 0 && val > 2) || (i == 1 && val > 39))
                        return _res.ToArray();
                    values.Add(val);
                }
                catch
                {
                    values = null;
                    return _res.ToArray();
                }
            }

            List<byte> result = new List<byte>();
            for (int i = 0; i < values.Count; i++)
            {
                if (i == 0)
                {
                    result.Add((byte)(40 * values[i] + values[i + 1]));
                }
                else if (i == 1)
                {
                    // The second arc was already folded into the first byte.
                    continue;
                }
                else
                {
                    int count = 0;
                    BigInteger value = values[i];
                    // Counts the arc's bits by halving, then (bits-1)/7 is the number of extra
                    // 7-bit groups. 840 has 10 bits, so one group, 0x80|6 = 0x86, precedes the
                    // final 0x48. An arc of 0 counts one bit and emits just 0x00.
                    do
                    {
                        value = (long)Math.Floor((double)value / 2);
                        count++;
                    } while (value > 0);
                    count = (count - 1) / 7;
                    while (count > 0)
                    {
                        // & binds tighter than |, so the continuation bit is set on the already
                        // masked group.
                        result.Add((byte)((0x80) | (values[i] >> (count * 7)) & 0x7F));
                        count--;
                    }
                    result.Add((byte)(values[i] & 0x7F));
                }

            }

            return result.ToArray();
        }

        public byte[] EncodeUTF8String(string strValue)
        {
            List<byte> _res = new List<byte>();
            _res.AddRange(Encoding.UTF8.GetBytes(strValue));
            return _res.ToArray();
        }


        /// <summary>
        /// Writes the two-digit-year digits plus 'Z' as 13 ASCII bytes, putting Z at index 12 where
        /// the decoder looks for it. The DateTime is formatted as given, without consulting its
        /// Kind.
        /// </summary>
        public byte[] EncodeUTCTime(DateTime time)
        {
            char[] time_str = (time.ToString("yyMMddHHmmss") + "Z").ToCharArray();
            byte[] dateTime_bytes = new byte[time_str.Length];
            int j = 0;
            foreach (char chr in time_str)
            {
                dateTime_bytes[j] = Convert.ToByte(chr);
                ++j;
            }
            return dateTime_bytes;
        }

        /// <summary>
        /// Same as EncodeUTCTime with a four-digit year: 15 bytes, with Z at index 14.
        /// </summary>
        public byte[] EncodeGeneralizedTime(DateTime time)
        {
            char[] time_str = (time.ToString("yyyyMMddHHmmss") + "Z").ToCharArray();
            byte[] dateTime_bytes = new byte[time_str.Length];
            int j = 0;
            foreach (char chr in time_str)
            {
                dateTime_bytes[j] = Convert.ToByte(chr);
                ++j;
            }
            return dateTime_bytes;
        }
        #region Private Methods

        /// <summary>
        /// Reads pairs of hex digits, skipping delimiters only between pairs, so "0A:ff" gives
        /// {0x0A,0xFF}. An odd digit, a delimiter inside a pair or any other character returns
        /// null. An empty string gives an empty array.
        /// </summary>
        private byte[] DecodeHexToBinary(string input)
        {
            List<byte> result = new List<byte>(input.Length / 2);
            for (int i = 0; i < input.Length; i++)
            {
                if (CheckHexChar(input[i]))
                {
                    if (i + 1 == input.Length || !CheckHexChar(input[i + 1]))
                    {
                        return null;
                    }
                    result.Add((Byte)(HexCharToByte(input[i]) << 4 | HexCharToByte(input[i + 1])));
                    i++;
                }
                else if (!CheckDelimiter(input[i]))
                {
                    return null;
                }
            }
            return result.ToArray();
        }

        private Boolean CheckHexChar(Char c)
        {
            return ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'));
        }

        /// <summary>
        /// Assumes c is a hex digit: 'c' or 'C' gives 12.
        /// </summary>
        private Byte HexCharToByte(Char c)
        {
            return ((c >= '0' && c <= '9') ? (Byte)(c - '0') :
                    ((c >= 'a' && c <= 'f') ? (Byte)(c - 'a' + 0xa) : (Byte)(c - 'A' + 0xa)));
        }

        private Boolean CheckDelimiter(Char c)
        {
            return (c == ' ' || c == '-' || c == ':' || c == '\t' || c == '\n' || c == '\r');
        }

        /// <summary>
        /// Puts a tag and length in front of the data. A null body gives {tag, 0}, and under 128
        /// bytes the length is a single byte. Otherwise the next byte is 0x80 plus the number of
        /// length bytes, followed by the length big-endian. For 300 bytes this gives 82 01 2C; for
        /// 200 it gives 81 C8.
        /// </summary>
        private byte[] EncodeRawbytes(byte[] rawData, Byte enclosingTag)
        {
            if (rawData == null)
            {
                return new byte[] { enclosingTag, 0 };
            }

            byte[] encodedData;
            if (rawData.Length < 128)
            {
                encodedData = new byte[rawData.Length + 2];
                encodedData[0] = enclosingTag;
                encodedData[1] = (byte)rawData.Length;
                rawData.CopyTo(encodedData, 2);
            }
            else
            {
                byte[] bytes = new byte[4];
                int length = rawData.Length;
                int index = 0;
                // Collects low-order length bytes until a single byte remains in length. That
                // remaining byte is written first, at index 2, and the collected ones follow in
                // reverse order, most significant first.
                while (length >= 256)
                {
                    bytes[index] = (byte)(length & 0xff);
                    length >>= 8;
                    ++index;
                }
                encodedData = new byte[rawData.Length + 3 + index];
                rawData.CopyTo(encodedData, 3 + index);
                encodedData[0] = enclosingTag;
                encodedData[1] = (byte)(128 + 1 + index);

                encodedData[2] = (byte)length;
                int j = 3;
                for (int i = index - 1; i >= 0; --i)
                {
                    encodedData[j] = bytes[i];
                    j++;
                }
            }
            return encodedData;
        }
        #endregion
    }
}
