/*
 * Parses the file bytes into m_Samples and sets RecordLength, SampleRate and TriggerPosition on
 * the base. The constructor throws when the file is missing or the parse fails. Preamble values
 * are looked up by key prefix, so short and long key forms both match. A missing or unparsable
 * value falls back to a default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace AppFrameWork
{
    /// <summary>
    /// Reads the Tektronix internal save format (.isf): an ASCII preamble of "KEY value" pairs
    /// separated by ';' (BYT_NR, BN_FMT, BYT_OR, NR_PT, XINCR, XZERO, PT_OFF, YMULT, YZERO, YOFF),
    /// then ":CURVE #&lt;n&gt;&lt;n digits: byte count&gt;" and the binary samples. A sample's value is
    /// (raw - YOFF) * YMULT + YZERO. The whole record is held in memory.
    /// </summary>
    public class TekISFFormat : CsvWfmFormat, ISignal
    {
        /// <summary>
        /// When true, a failed parse skips the host status message, but the exception is still
        /// thrown.
        /// </summary>
        public bool CalledFromBRIVATRAFormat = false;

        public TekISFFormat(string fileName, bool isCalledFromBRIVATRAFmt = false) : base(fileName, true)
        {
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;
            if (!File.Exists(fileName))
                throw new FileNotFoundException("File Not Found", fileName);
            if (!ReadIsfFile(File.ReadAllBytes(fileName)))
            {
                if (!CalledFromBRIVATRAFormat)
                    FWAppObj.FWHost.StatusMessage = fileName + "is not a valid ISF Format";
                throw new InvalidDataException(fileName + "is not a valid Tektronix ISF Format");
            }
        }

        private bool ReadIsfFile(byte[] file)
        {
            // ASCII decoding gives one char per byte, so string indexes equal byte offsets, which
            // dataStart relies on.
            string text = Encoding.ASCII.GetString(file);
            int curve = text.IndexOf("CURV", StringComparison.OrdinalIgnoreCase);
            int hash = curve < 0 ? -1 : text.IndexOf('#', curve);
            // The character after '#' must be a digit, because it gives how many digits the byte
            // count has.
            if (hash < 0 || hash + 1 >= text.Length || !char.IsDigit(text[hash + 1]))
                return false;

            // Preamble: the last word of each ';' item's first token is the key (":WFMPRE:XINCR"
            // or "XIN" both give a key starting with "XIN").
            Dictionary<string, string> preamble = new Dictionary<string, string>();
            foreach (string item in text.Substring(0, curve).Split(';'))
            {
                // Splits only at the first space, so a value that contains spaces stays whole.
                string[] parts = item.Trim().Split(new[] { ' ' }, 2);
                if (parts.Length == 2)
                    preamble[parts[0].Substring(parts[0].LastIndexOf(':') + 1).ToUpperInvariant()] = parts[1].Trim().Trim('"');
            }

            // For "#3500", digits is 3, byteCount is 500, and the samples start five bytes after
            // the '#'.
            int digits = text[hash + 1] - '0';
            int byteCount;
            if (!int.TryParse(text.Substring(hash + 2, digits), out byteCount))
                return false;
            int dataStart = hash + 2 + digits;

            // Defaults apply when a key is missing: one byte per point, signed, MSB first, scale 1
            // and offsets 0.
            int bytesPerPoint = (int)GetValue(preamble, "BYT_N", 1);
            // Only a BN_FMT starting with "RP" is read as unsigned; anything else is signed.
            bool signed = !GetText(preamble, "BN_F", "RI").StartsWith("RP", StringComparison.OrdinalIgnoreCase);
            bool msbFirst = GetText(preamble, "BYT_O", "MSB").StartsWith("MSB", StringComparison.OrdinalIgnoreCase);
            double yMult = GetValue(preamble, "YMU", 1);
            double yZero = GetValue(preamble, "YZE", 0);
            double yOff = GetValue(preamble, "YOF", 0);
            double xIncr = GetValue(preamble, "XIN", 1);
            double xZero = GetValue(preamble, "XZE", 0);
            double ptOff = GetValue(preamble, "PT_O", 0);
            if (bytesPerPoint < 1 || bytesPerPoint > 8)
                return false;

            // The point count is bounded by both the declared byte count and the bytes actually
            // present, and a trailing partial point is dropped. With byteCount 1000, 900 bytes
            // left and 2 bytes per point, 450 points are read.
            int points = Math.Min(byteCount, file.Length - dataStart) / bytesPerPoint;
            for (int i = 0; i < points; i++)
            {
                long raw = 0;
                for (int b = 0; b < bytesPerPoint; b++)
                {
                    // With MSB first, the first byte takes the highest shift: bytes 01 02 give
                    // 0x0102 (258), while LSB first gives 0x0201.
                    int shift = 8 * (msbFirst ? bytesPerPoint - 1 - b : b);
                    raw |= (long)file[dataStart + i * bytesPerPoint + b] << shift;
                }
                // Sign-extends narrower samples: a 2-byte raw 0xFFFE (65534) becomes 65534 - 65536
                // = -2.
                if (signed && bytesPerPoint < 8 && (raw & (1L << (8 * bytesPerPoint - 1))) != 0)
                    raw -= 1L << (8 * bytesPerPoint);
                // For raw -2, YOFF 0, YMULT 0.5 and YZERO 1, the value is -2 * 0.5 + 1 = 0.
                m_Samples.Add((raw - yOff) * yMult + yZero);
            }
            if (m_Samples.Count == 0)
                return false;

            RecordLength = m_Samples.Count;
            // SampleRate receives XINCR, the time between points.
            SampleRate = xIncr;
            // Trigger at time zero, as a percentage of the record.
            TriggerPosition = (ptOff - xZero / xIncr) / RecordLength * 100.0;
            return true;
        }

        private static string GetText(Dictionary<string, string> preamble, string keyStart, string defaultValue)
        {
            // The first key in dictionary order that starts with keyStart wins.
            foreach (KeyValuePair<string, string> item in preamble)
                if (item.Key.StartsWith(keyStart))
                    return item.Value;
            return defaultValue;
        }

        private static double GetValue(Dictionary<string, string> preamble, string keyStart, double defaultValue)
        {
            double value;
            // Parsing uses the invariant culture, so '.' is the decimal mark whatever the
            // machine's locale.
            return double.TryParse(GetText(preamble, keyStart, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
