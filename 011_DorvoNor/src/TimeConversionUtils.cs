using System;
using System.Linq;
using System.Text;

namespace DorvoNor
{
    /// <summary>
    /// Time Conversion Utils
    /// </summary>
    public class TimeConversionUtils
    {
        // Constants representing the LSB values for nanoseconds and microseconds
        private const double NanosecondsPerCount = 6.94444; // 6.94444 ns per count
        /// <summary>
        /// This is 1000 / 6.94444, so it matches the 6.94444 ns count. For example, 10 µs gives
        /// 1440.0009, which rounds to 1440 counts.
        /// </summary>
        private const double CountsPerMicrosecond = 144.00009216005898; // Counts per microsecond
        private const double NanosecondsPerMicrosecond = 1000.0; // 1,000 nanoseconds per microsecond

        /// <summary>
        /// Convert nanoseconds to microseconds.
        /// </summary>
        /// <param name="nanoseconds">The value in nanoseconds.</param>
        /// <returns>The value in microseconds.</returns>
        public double NanosecondsToMicroseconds(double nanoseconds)
        {
            // For example, 1000 ns becomes 1.0 µs. There is no rounding here; rounding happens
            // only when converting to counts.
            return nanoseconds / NanosecondsPerMicrosecond;
        }

        /// <summary>
        /// Convert microseconds to counts.
        /// </summary>
        /// <param name="microseconds">The value in microseconds.</param>
        /// <returns>The corresponding count value.</returns>
        public int MicrosecondsToCount(double microseconds)
        {
            // Math.Round defaults to banker's rounding, so an exact .5 goes to the even count. The
            // result must fit in an int, which means inputs below about 14.9 million µs (about
            // 14.9 s).
            return (int)Math.Round(microseconds * CountsPerMicrosecond);
        }

        /// <summary>
        /// Convert nanoseconds to counts.
        /// </summary>
        /// <param name="nanoseconds">The value in nanoseconds.</param>
        /// <returns>The corresponding count value.</returns>
        public int NanosecondsToCount(double nanoseconds)
        {
            // Convert nanoseconds to microseconds and then to counts
            double microseconds = NanosecondsToMicroseconds(nanoseconds);
            // Goes through microseconds so both paths share one rounding rule. For example, 1000
            // ns becomes 1 µs, which becomes 144 counts.
            return MicrosecondsToCount(microseconds);
        }

        /// <summary>
        /// Convert a count value to microseconds using the LSB value.
        /// </summary>
        /// <param name="count">The count value.</param>
        /// <returns>The value in microseconds.</returns>
        public double CountToMicroseconds(int count)
        {
            // This is 6.94444 ns / 1000, so the round trip is not exact: 1440 counts gives 9.99999
            // µs, not 10.
            return count * 0.0069444400000000005; // 1 count = 6.94444 ns
        }

        /// <summary>
        /// Convert a count value to nanoseconds using the LSB value.
        /// </summary>
        /// <param name="count">The count value.</param>
        /// <returns>The value in nanoseconds.</returns>
        public double CountToNanoseconds(int count)
        {
            // For example, 144 counts gives 999.99936 ns.
            return count * NanosecondsPerCount; // 1 count = NanosecondsPerCount nanoseconds
        }

        /// <summary>
        /// Set a running value into a byte stream.
        /// </summary>
        /// <param name="data">The data to modify (byte stream).</param>
        /// <param name="startIdx">The starting index to set the value.</param>
        /// <param name="value">The value to set (typically a count value).</param>
        public void SetUint32Value(byte[] data, int startIdx, int value)
        {
            // Set a 32-bit value (4 bytes) in the byte stream
            data[startIdx] = (byte)(value & 0xFF);
            // Little-endian, lowest byte first. For example, 1440 (0x5A0) is written as A0 05 00
            // 00. A negative value is written as its two's complement.
            data[startIdx + 1] = (byte)((value >> 8) & 0xFF);
            data[startIdx + 2] = (byte)((value >> 16) & 0xFF);
            data[startIdx + 3] = (byte)((value >> 24) & 0xFF);
        }

        /// <summary>
        /// Get the running parameter value from a byte stream.
        /// </summary>
        /// <param name="data">The data byte stream.</param>
        /// <param name="startIdx">The starting index to read the value.</param>
        /// <returns>The retrieved 32-bit value.</returns>
        public int GetUint32Value(byte[] data, int startIdx)
        {
            // Get a 32-bit value from the byte stream
            return data[startIdx] |
                   (data[startIdx + 1] << 8) |
                   (data[startIdx + 2] << 16) |
                   (data[startIdx + 3] << 24);
        }

        /// <summary>
        /// Convert microseconds to counts and set the value in a byte array.
        /// </summary>
        /// <param name="microseconds">The value in microseconds.</param>
        /// <param name="data">The byte array to update.</param>
        /// <param name="startIdx">The starting index in the array.</param>
        public void MicrosecondsToByteArray(double microseconds, byte[] data, int startIdx)
        {
            // Convert microseconds to counts
            int count = MicrosecondsToCount(microseconds);

            // Set the count value into the byte array
            SetUint32Value(data, startIdx, count);
        }

        /// <summary>
        /// Convert nanoseconds to counts and set the value in a byte array.
        /// </summary>
        /// <param name="nanoseconds">The value in nanoseconds.</param>
        /// <param name="data">The byte array to update.</param>
        /// <param name="startIdx">The starting index in the array.</param>
        public void NanosecondsToByteArray(double nanoseconds, byte[] data, int startIdx)
        {
            // Convert nanoseconds to counts
            int count = NanosecondsToCount(nanoseconds);

            // Set the count value into the byte array
            SetUint32Value(data, startIdx, count);
        }

        /// <summary>
        /// Convert microseconds to counts and then to a 4-byte array.
        /// </summary>
        /// <param name="microseconds">The value in microseconds.</param>
        /// <returns>The bytes representing the count value.</returns>
        public byte[] MicrosecondsToBytes(double microseconds)
        {
            // Always four bytes, in the same little-endian layout that SetUint32Value writes.
            byte[] result = new byte[4];
            MicrosecondsToByteArray(microseconds, result, 0);
            return result;
        }

        /// <summary>
        /// Convert nanoseconds to counts and then to a 4-byte array.
        /// </summary>
        /// <param name="nanoseconds">The value in nanoseconds.</param>
        /// <returns>The bytes representing the count value.</returns>
        public byte[] NanosecondsToBytes(double nanoseconds)
        {
            byte[] result = new byte[4];
            NanosecondsToByteArray(nanoseconds, result, 0);
            return result;
        }
        /// <summary>
        /// Convert a byte array value to a double microsecond value.
        /// </summary>
        public double ByteArrayToMicroseconds(byte[] data, int startIdx)
        {
            // Reads the same layout that SetUint32Value writes. A negative result converts to a
            // negative time.
            int count = GetUint32Value(data, startIdx);
            return CountToMicroseconds(count);
        }

        /// <summary>
        /// Convert a byte array value to a double nanosecond value.
        /// </summary>
        public double ByteArrayToNanoseconds(byte[] data, int startIdx)
        {
            int count = GetUint32Value(data, startIdx);
            return CountToNanoseconds(count);
        }
        /// <summary>
        /// Convert microseconds to counts and return as hex string only.
        /// </summary>
        public string MicrosecondsToHexString(double microseconds)
        {
            int count = MicrosecondsToCount(microseconds);
            // Prints the count without padding, for example 1440 as 0x5A0. A negative count prints
            // as eight hex digits starting with F.
            return $"0x{count:X}";
        }

        /// <summary>
        /// Convert nanoseconds to counts and return as hex string only.
        /// </summary>
        public string NanosecondsToHexString(double nanoseconds)
        {
            int count = NanosecondsToCount(nanoseconds);
            return $"0x{count:X}";
        }

        /// <summary>
        /// Helper method to format a byte array as a readable string.
        /// </summary>
        public string ByteArrayToString(byte[] bytes)
        {
            // Null and empty arrays both print as "[]".
            if (bytes == null || bytes.Length == 0)
                return "[]";

            return "[" + string.Join(", ", bytes.Select(b => $"0x{b:X2}")) + "]";
        }

        /// <summary>
        /// Helper method to create an enhanced API description with conversion results.
        /// </summary>
        public string EnhanceApiDescription(string baseDescription, params (string label, double value, byte[] bytes, bool isNano)[] timeValues)
        {
            StringBuilder description = new StringBuilder(baseDescription);
            description.AppendLine(); // New line
            description.AppendLine("Converted byte values:");

            // The hex text is recomputed from value, but the bytes are printed as passed in, so
            // the two can disagree if the caller's bytes came from another value.
            foreach (var (label, value, bytes, isNano) in timeValues)
            {
                // isNano picks the conversion path. If the wrong unit is passed, the hex is off by
                // a factor of 1000.
                string hexValue = isNano ? NanosecondsToHexString(value) : MicrosecondsToHexString(value);
                description.AppendLine($"  {label} = {ByteArrayToString(bytes)} (hex: {hexValue})");
            }

            return description.ToString();
        }

    }
}
