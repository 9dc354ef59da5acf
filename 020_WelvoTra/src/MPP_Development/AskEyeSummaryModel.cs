using AppFrameWork;
using static WelvoTra.EyeDataCheck;
using ElteNor;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace WelvoTra.MPP_Development
{
    /// <summary>
    /// Value, Min and Max stay null until filled; null values become empty cells.
    /// </summary>
    public class AskEyeSummaryModel
    {
        public int SerialNumber;
        public double timestamp;
        public string MessageShortName;
        public Dictionary<EyeMeasurementLabel, (double? Value, double? Min, double? Max, string Unit)> MagnitudeResults;
        public Dictionary<EyeMeasurementLabel, (double? Value, double? Min, double? Max, string Unit)> PhaseResults;
        /// <summary>
        /// Defines the per-label units used when limits are formatted, and fixes the key order the
        /// CSV writer depends on.
        /// </summary>
        public AskEyeSummaryModel() 
        {
            SerialNumber = 0;
            timestamp = 0;
            MessageShortName = "";
            MagnitudeResults = new Dictionary<EyeMeasurementLabel, (double? Value, double? Min, double? Max, string Unit)>
            {
                { EyeMeasurementLabel.EyeAmplitude, (null, null, null, "mV") },
                { EyeMeasurementLabel.ModulationIndex, (null, null, null, "%") },
                { EyeMeasurementLabel.SNR,(null, null, null, "dB") },
                { EyeMeasurementLabel.HalfBitPeriod,(null, null, null, "UI") },
                { EyeMeasurementLabel.EyeWidth,(null, null, null, "UI") },
                { EyeMeasurementLabel.Fclk,(null,null, null, "Hz") },
                { EyeMeasurementLabel.Yth,(null,null, null, "") },
                { EyeMeasurementLabel.InitialYth,(null,null, null, "") },
            };
            // Phase has no modulation index, so its block is one pair shorter than the magnitude
            // block.
            PhaseResults = new Dictionary<EyeMeasurementLabel, (double? Value, double? Min, double? Max, string Unit)>
            {
                { EyeMeasurementLabel.EyeAmplitude, (null, null, null, "°") },
                { EyeMeasurementLabel.SNR, (null, null, null, "dB") },
                { EyeMeasurementLabel.HalfBitPeriod, (null, null, null, "UI") },
                { EyeMeasurementLabel.EyeWidth, (null, null, null, "UI")},
                { EyeMeasurementLabel.Fclk, (null, null, null, "Hz")},
                { EyeMeasurementLabel.Yth, (null, null, null, "")},
                { EyeMeasurementLabel.InitialYth, (null, null, null, "")},
            };
        }
        public static void WriteEyeDataToCSV(List<AskEyeSummaryModel> askEyeSummaryModels)
        {
            List<string> headerFields = new List<string>()
            {
                "\"S.NO\"",
                "\"Timestamp\"",
                "\"Packet\"",
                "\"Value[mV]\"",
                "\"Limit[mV]\"",
                "\"Value %\"",         // ModulationIndex
                "\"Limit %\"",         // ModulationIndex
                "\"Value [dB]\"",
                "\"Limit [dB]\"",
                "\"Value [UI]\"",      // HalfBitPeriod
                "\"Limit [UI]\"",      // HalfBitPeriod
                "\"Value [UI]\"",      // EyeWidth
                "\"Limit [UI]\"",      // EyeWidth
                "\"Value [Hz]\"",      // fclk
                "\"Limit [Hz]\"",      // fclk
                "",                    // Yth
                "",                    // InitialYth
                "\"Value [\u00B0]\"",  // PhaseAmplitude
                "\"Limit [\u00B0]\"",  // PhaseAmplitude
                "\"Value [dB]\"",      // PhaseSNR
                "\"Limit [dB]\"",      // PhaseSNR
                "\"Value [UI]\"",      // PhaseHalfBitPeriod
                "\"Limit [UI]\"",      // PhaseHalfBitPeriod
                "\"Value [UI]\"",      // PhaseEyeWidth
                "\"Limit [UI]\"",      // PhaseEyeWidth
                "\"Value [Hz]\"",      // PhaseFclk
                "\"Limit [Hz]\"",      // PhaseFclk
                "",                    // PhaseYth
                ""                     // PhaseInitialYth
            };

            string wpcFilePath = Path.Combine(FWAppObj.FWHost.DirSignalPath, "AnalysisData_EYE.csv");
            // Overwrites any earlier report in the signal folder; an empty list still writes the
            // three header lines.
            using (StreamWriter writer = new StreamWriter(wpcFilePath))
            {
                //Block headers
                writer.WriteLine(",,,Magnitude Results,,,,,,,,,,,,,,Phase Results,,,,,,,,,,,,,");
                // Group labels take two columns per measurement and one each for Yth and
                // InitialYth; this is 17 columns before the phase block, matching the 17 magnitude
                // cells in each row.
                writer.WriteLine(",,,Amplitude,,Modulation Index,,SNR,,Half bit period,,Eye width,,Fclk,,Yth,InitialYth,Amplitude,,SNR,,Half bit period,,Eye width,,Fclk,,Yth,InitialYth");
                //Column headers
                writer.WriteLine(string.Join(",", headerFields));
                foreach (var values in askEyeSummaryModels)
                {
                    List<string> allFields = new List<string>
                    {
                        // Write fixed values [custom fields]
                        values.SerialNumber.ToString(),
                        values.timestamp.ToString(CultureInfo.InvariantCulture),//Timestamp
                        values.MessageShortName//Packet short name
                    };

                    // Write dynamic data in dictionary order
                    foreach (var label in values.MagnitudeResults.Keys)
                    {
                        // Rows are written in dictionary enumeration order, and the header layout
                        // assumes that order matches the initializer above; adding, removing or
                        // reordering keys breaks the column alignment.
                        bool isModulationIndex = label == EyeMeasurementLabel.ModulationIndex;
                        // Read once per label, so the coil type in use at write time decides every
                        // row, not the coil type that was active when the packet was measured.
                        bool isSnrType18 = ElteNor.QIHelper.SelectedcoilTypeinFW == CoilType.MaximusXR;
                        // Modulation index is only reported for the selected coil type
                        if (isModulationIndex && !isSnrType18)
                        {
                            // Two placeholders fill both the value and limit columns so the row
                            // stays aligned with the header whenever modulation index is not
                            // reported.
                            allFields.Add("-1"); // _MODULATIONINDEX
                            allFields.Add("-1"); // _MODULATIONINDEX
                            continue;
                        }

                        var result = values.MagnitudeResults[label];
                        // Four decimals under the invariant culture, so the decimal separator is
                        // always a point and never splits the value across two CSV cells.
                        allFields.Add(result.Value?.ToString("F4", CultureInfo.InvariantCulture) ?? "");

                        string limitStr = FormatLimit(result.Min, result.Max, result.Unit);
                        // Skipping the cell for Yth and InitialYth keeps them at one column each,
                        // matching their single header cell; every other measurement always gets a
                        // limit cell, empty when no limits exist.
                        if (label != EyeMeasurementLabel.Yth && label != EyeMeasurementLabel.InitialYth)
                            allFields.Add(limitStr);
                    }
                    foreach (var label in values.PhaseResults.Keys)
                    {
                        var result = values.PhaseResults[label];
                        allFields.Add(result.Value?.ToString("F4", CultureInfo.InvariantCulture) ?? "");

                        string limitStr = FormatLimit(result.Min, result.Max, result.Unit);
                        // Yth and InitialYth get no limit cell, since their header has one cell
                        // each; every other measurement always gets one, empty when no limits exist.
                        if (label != EyeMeasurementLabel.Yth && label != EyeMeasurementLabel.InitialYth)
                            allFields.Add(limitStr);
                    }

                    writer.WriteLine(string.Join(",", allFields));
                }
            }
        }
        // Formats Min/Max depending on which values exist, followed by the unit.
        // Example with both: [ 11.1 ~ 80 ] mV   Example with Max only: [ <= 80 ] mV
        private static string FormatLimit(double? Min, double? Max, string Unit)
        {
            string limitStr = "";

            if (Min.HasValue && Max.HasValue)
            {
                // Both exist: [Min ~ Max]
                limitStr = $"[ {Min.Value.ToString(CultureInfo.InvariantCulture)} ~ {Max.Value.ToString(CultureInfo.InvariantCulture)} ]";
            }
            else if (Min.HasValue)
            {
                // Only lower limit: >= Min
                limitStr = $"[ >= {Min.Value.ToString(CultureInfo.InvariantCulture)} ]";
            }
            else if (Max.HasValue)
            {
                // Only upper limit: <= Max
                limitStr = $"[ <= {Max.Value.ToString(CultureInfo.InvariantCulture)} ]";
            }

            // Only reached when neither bound is set; a unit is never written without a limit.
            if (string.IsNullOrEmpty(limitStr)) return "";  // empty cell if no limits exist

            // Appends unit:    [ 11.1 ~ 80 ] mV
            return $"{limitStr} {Unit}";
        }
    }
}
