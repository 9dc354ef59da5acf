/*
 * Turns a captured eye-diagram signal, either a list of samples or a CSV capture file, into
 * vertical and horizontal eye measurements, a plot and CSV reports. A decode filters the samples
 * and lets ComputeYth build five candidate crossing thresholds. It then measures the eye once per
 * candidate through ComputeEyeMeasurements and keeps the first candidate that meets the SNR and
 * half-eye-width limits, or else the best scoring one, which it hands to PlotEyeDiagram and the
 * CSV writers. The instance fields processingFilters and qISignalLane and the shared
 * CurveMethodYth.YthValue are overwritten at each step and read by the next, so calls on one
 * instance must run one at a time and in this order. The two static chart helpers separately
 * render the numeric columns of any CSV file to a PNG image.
 */
using AppFrameWork;
using AppFrameWork.RealTimeDataModule;
using static WelvoTra.ModuleHelperTPT;
using WelvoTra.MPP_Development;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;

namespace WelvoTra
{
    /// <summary>
    /// Holds per-decode state in its fields, so one instance serves one decode at a time.
    /// </summary>
    public class EyeDataCheck
    {
        /// <summary>
        /// The member names, not their numbers, are written as the first CSV column by
        /// WriteEyeDataToCSV and parsed back with Enum.TryParse when that file is rewritten with
        /// pass results. Renaming a member therefore changes both the report text and which rows
        /// get judged. InitialYthValue is pinned to 14, the value it would take anyway after
        /// InitialYth at 13.
        /// </summary>
        public enum EyeMeasurementLabel
        {
            /// <summary>
            /// the amplitude high.
            /// </summary>
            AmplitudeHigh,
            /// <summary>
            /// The amplitude low.
            /// </summary>
            AmplitudeLow,

            /// <summary>
            /// The eye amplitude.
            /// </summary>
            EyeAmplitude,

            /// <summary>
            /// The eye height.
            /// </summary>
            EyeHeight,

            /// <summary>
            /// The snr.
            /// </summary>
            SNR,

            /// <summary>
            /// The horizontal left.
            /// </summary>
            HorizontalLeft,

            /// <summary>
            /// The horizontal mid.
            /// </summary>
            HorizontalMid,

            /// <summary>
            /// The horizontal right.
            /// </summary>
            HorizontalRight,

            /// <summary>
            /// The half bit period.
            /// </summary>
            HalfBitPeriod,

            /// <summary>
            /// The eye width.
            /// </summary>
            EyeWidth,

            /// <summary>
            /// The fclk.
            /// </summary>
            Fclk,
            /// <summary>
            /// The mod index.
            /// </summary>
            ModulationIndex,

            /// <summary>
            /// The yth.
            /// </summary>
            Yth,

            /// <summary>
            /// The initial yth.
            /// </summary>
            InitialYth
            , InitialYthValue = 14
        }

        public WelvoTra.MPP_Development.ConstellationDataCheck ConstellationGenerator = null;
        /// <summary>
        /// Replaced with a fresh instance, named after the packet or capture, at the start of every
        /// decode. ComputeYth and the per-candidate measurement step then work on that instance, so
        /// they must run after the decode has created it.
        /// </summary>
        public WelvoTra.MPP_Development.SignalProcessingFilters processingFilters = null;
        /// <summary>
        /// The lane the latest measurement step built. UpdateMinandMaxValue and the horizontal
        /// measurement read its m_Signal, so it must be reassigned for a candidate before either
        /// runs. ComputeYth declares its own local lane and leaves this field alone.
        /// </summary>
        private QISignalLane qISignalLane = null;
        /// <summary>
        /// Gives the working fields non-null placeholder objects with empty names, so nothing reads
        /// null before the first decode replaces them.
        /// </summary>
        public EyeDataCheck()
        {
            qISignalLane = new QISignalLane("");
            ConstellationGenerator = new WelvoTra.MPP_Development.ConstellationDataCheck();
            processingFilters = new WelvoTra.MPP_Development.SignalProcessingFilters("");
        }
        /// <summary>
        /// Ways ComputeYth can derive the base threshold; the decode path here always asks for
        /// CompleteAverage.
        /// </summary>
        public enum YthMethod
        {
            CompleteAverage, PacketAverage, HighLowMethod, CurrentMethodV1, CurrentMethodV2,
            HighLowWithAverage
        }

        /// <summary>
        /// Reads the mpptpt eyedata.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <param name="pktDesc">The PKT desc.</param>
        /// <param name="folderpath">The folderpath.</param>
        public void ReadMPPTPTEyedata(List<double> rawData = null, string pktDesc = "", string folderpath = "")
        {
            // With no samples given, every CSV in the folder is decoded in directory listing
            // order. When no folder is named, the sample capture folder under the application data
            // folder is used. The per-file results are not gathered, so callers see only the files
            // and log entries each decode leaves.
            try
            {
                if (rawData == null)
                {
                    string[] eyeFiles = null;
                    // The default path is joined by plain concatenation, so AppDataFolder must end
                    // with a directory separator for it to resolve.
                    if (string.IsNullOrEmpty(folderpath))
                        eyeFiles = Directory.GetFiles(AppFrameWork.FWAppObj.FWHost.AppDataFolder + @"SampleFiles\ASKEyeCaptures", "*.csv");
                    else
                        eyeFiles = Directory.GetFiles(folderpath, "*.csv");

                    for (int i = 0; i < eyeFiles.Length; i++)
                    {
                        DecodeEyeData(eyeFiles[i]);
                    }
                }
                else
                {
                    // No limits are passed on this path, so in DecodeEyeDataV2 the lifted
                    // comparisons against null limits are always false. Every candidate threshold
                    // is then measured and the best scoring fallback decides.
                    DecodeEyeData(rawData, pktDesc);
                }
            }
            catch (Exception ex)
            {
                // The try wraps the whole loop, so an exception escaping one file's decode skips
                // every remaining file; it is logged and not rethrown.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Decodes the eye data.
        /// </summary>
        /// <param name="chData">The channel data.</param>
        /// <param name="pktInfo">The packet info.</param>
        /// <param name="WithLimits">The with limits.</param>
        public EyeSignalDataASK DecodeEyeData(List<double> chData, string pktInfo = "", EyeResultsLimits WithLimits = null)
        {
            // Kept as an entry point; all the work and the return value come from DecodeEyeDataV2.
            return DecodeEyeDataV2(chData, pktInfo, WithLimits);
        }

        /// <summary>
        /// Gets the minimum and maximum value.
        /// </summary>
        /// <param name="eyeplotSignalData">The eyeplot signal data.</param>
        private void UpdateMinandMaxValue(EyeSignalDataASK eyeplotSignalData)
        {
            // Reads the buffer from qISignalLane but the bit boundaries from the passed data, so
            // both must come from the same lane, as they do when the data was just built from that
            // field.
            try
            {
                // Fewer than four bits leaves the lane's Min, Max and stored average from before
                // unchanged.
                if (eyeplotSignalData.BitList.Count > 3)
                {
                    // The window starts at the start of the fourth bit and ends at the stop of the
                    // second-to-last bit, leaving out the first three bits and the final bit. With
                    // 10 bits it spans from BitList[3].StartBitIndex to BitList[8].StopBitIndex.
                    int startValue = (int)eyeplotSignalData.BitList[3].StartBitIndex;
                    int count = eyeplotSignalData.BitList.Count;
                    int lastValue = (int)eyeplotSignalData.BitList[count - 2].StopBitIndex;

                    // GetRange throws if the stop index lies before the start or past the buffer
                    // end; the catch then logs it and the old values stay.
                    var rangeforMinMax = qISignalLane.m_Signal.DataChunkBuffer.ToList().GetRange(startValue, lastValue - startValue);
                    qISignalLane.m_Signal.MinValue = rangeforMinMax.Min();
                    qISignalLane.m_Signal.MaxValue = rangeforMinMax.Max();
                    // The window mean is kept in Signal_St_time, and the log line below reports it
                    // as the average.
                    qISignalLane.m_Signal.Signal_St_time = rangeforMinMax.Average();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"TPT Eye Info - Min:{qISignalLane.m_Signal.MinValue}, Max:{qISignalLane.m_Signal.MaxValue}, Averge: {qISignalLane.m_Signal.Signal_St_time}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Updates the high low.
        /// </summary>
        private void UpdateHighLow(List<double> chData)
        {
            try
            {
                // Window edges are 3 and 6 half-bit periods of 0.5 ms after the configured start
                // offset. With a zero offset that is 0.0015 s to 0.003 s.
                double half_bit_period = 0.0005;
                double freq = qISignalLane.m_Signal.SampleRate;
                double symbol_rate = half_bit_period;
                double Start_Time = (AppFrameWork.Constants.StSpOffsetEyeData_ms / 1000d) + (3 * symbol_rate);
                double Stop_Time = (AppFrameWork.Constants.StSpOffsetEyeData_ms / 1000d) + (6 * symbol_rate);
                // Times are divided by SampleRate to get sample indices, so SampleRate is taken as
                // seconds per sample here. At 1e-6 the window above starts at index 1500 and
                // covers 1500 samples.
                double GetMinIndex = Start_Time / freq;
                double GetMaxIdex = Stop_Time / freq;

                // The casts truncate fractional indices. A window running past the list end throws
                // and is logged, leaving LowValue and HighValue as they were.
                var rangeforMinMax = chData.GetRange((int)GetMinIndex, (int)(GetMaxIdex - GetMinIndex));
                qISignalLane.m_Signal.LowValue = rangeforMinMax.Min();
                qISignalLane.m_Signal.HighValue = rangeforMinMax.Max();
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Writes the eye data to CSV.
        /// </summary>
        /// <param name="eyeplotSignalData">The eyeplot signal data.</param>
        /// <param name="WithLimits">The with limits.</param>
        /// <param name="strFilename">The string filename.</param>
        /// <param name="destfolder">The destfolder.</param>
        /// <param name="UpdateResultWithLimit">if set to <c>true</c> [update result with limit].</param>
        public void WriteEyeDataToCSV(EyeSignalDataASK eyeplotSignalData, EyeResultsLimits WithLimits,
            string strFilename, string destfolder, bool UpdateResultWithLimit = false)
        {
            // Writes "<strFilename>_Results_EYE.csv" in destfolder only when
            // StaticHelpers.VerifyFileLength accepts that path; an existing file is overwritten.
            try
            {
                string file = Path.Combine(destfolder, strFilename + "_Results_EYE.csv");
                if (StaticHelpers.VerifyFileLength(file))
                {
                    // Each entry holds the measured value, optional low and high limits and a
                    // unit. Only amplitude, SNR, half-bit period, eye width and Fclk take limits
                    // from WithLimits, and eye width has a lower limit only. The null-conditional
                    // reads give null limits when WithLimits is null.
                    var measurements = new Dictionary<EyeMeasurementLabel, (double value, double? low, double? high, string unit)>
                    {
                        { EyeMeasurementLabel.AmplitudeHigh, (eyeplotSignalData.VerticalEyeMeas.Amplitudehigh, null, null, "") },
                        { EyeMeasurementLabel.AmplitudeLow, (eyeplotSignalData.VerticalEyeMeas.AmplitudeLow, null, null, "") },
                        {EyeMeasurementLabel.EyeAmplitude, (eyeplotSignalData.VerticalEyeMeas.EyeAmplitude,
                                WithLimits?.VM_Eye_Amplitude_Min, WithLimits?.VM_Eye_Amplitude_Max,
                                WithLimits?.IsMagData == true ? "mV" : "°") },

                        { EyeMeasurementLabel.EyeHeight, (eyeplotSignalData.VerticalEyeMeas.EyeHeight, null, null, "") },
                        {EyeMeasurementLabel.SNR, (eyeplotSignalData.VerticalEyeMeas.SNR,
                            WithLimits?.VM_SNR_Min, WithLimits?.VM_SNR_Max,
                            "dB") },

                        { EyeMeasurementLabel.HorizontalLeft, (eyeplotSignalData.HorizontalEyeMeas.HorizontalLeft, null, null, "") },
                        { EyeMeasurementLabel.HorizontalMid, (eyeplotSignalData.HorizontalEyeMeas.HorizontalMid, null, null, "") },
                        { EyeMeasurementLabel.HorizontalRight, (eyeplotSignalData.HorizontalEyeMeas.HorizontalRight, null, null, "") },
                        {EyeMeasurementLabel.HalfBitPeriod, (eyeplotSignalData.HorizontalEyeMeas.HalfBitPeriod,
                            WithLimits?.HalfBitPeriod_Min, WithLimits?.HalfBitPeriod_Max,
                            "UI") },
                        {EyeMeasurementLabel.EyeWidth, (eyeplotSignalData.HorizontalEyeMeas.HalfEyeWidth,
                            WithLimits?.HalfBitWidth_Min, null, "UI") },
                        {EyeMeasurementLabel.Fclk, (eyeplotSignalData.HorizontalEyeMeas.Fclk,
                            WithLimits?.HM_Fclk_Min, WithLimits?.HM_Fclk_Max, "Hz") },
                    };
                    using (StreamWriter writer = new StreamWriter(file))
                    {
                        // Formats one row: label, value, then the limit text joined directly to
                        // the unit in the third field. With low 3 and no high for a dB value the
                        // field reads "[ >= 3 ]dB". With no limits the field is empty and the unit
                        // is dropped.
                        var WriteLine = new Action<EyeMeasurementLabel, double>((label, value) =>
                        {
                            var (_, low, high, unit) = measurements[label];
                            string judgment = "";
                            if (low != null && high != null)
                            {
                                judgment = string.Format("[ {0} ~ {1} ]", low, high);
                            }
                            else if (low != null)
                            {
                                judgment = string.Format("[ >= {0} ]", low);
                            }
                            else if (high != null)
                            {
                                judgment = string.Format("[ <= {0} ]", high);
                            }
                            unit = WithLimits == null ? "" : unit;

                            // "##0.####" keeps at most four decimals and trims trailing zeros, so
                            // 12.345678 becomes "12.3457" and 0.5 stays "0.5".
                            string _value = value.ToString("##0.####");
                            writer.WriteLine(string.Format("{0},{1},{2}{3}", label, _value, judgment, unit));
                        });
                        // The Limits and Results headings appear only when limits exist; the
                        // Results column is filled only by the rewrite pass further down.
                        writer.WriteLine("Vertical Measurements label,Obtained Measurements" + (WithLimits != null ? ",Limits,Results" : ""));
                        WriteLine(EyeMeasurementLabel.AmplitudeHigh, measurements[EyeMeasurementLabel.AmplitudeHigh].value);
                        WriteLine(EyeMeasurementLabel.AmplitudeLow, measurements[EyeMeasurementLabel.AmplitudeLow].value);
                        WriteLine(EyeMeasurementLabel.EyeAmplitude, measurements[EyeMeasurementLabel.EyeAmplitude].value);
                        WriteLine(EyeMeasurementLabel.EyeHeight, measurements[EyeMeasurementLabel.EyeHeight].value);
                        WriteLine(EyeMeasurementLabel.SNR, measurements[EyeMeasurementLabel.SNR].value);

                        // A blank line separates the vertical block from the horizontal block; it
                        // splits into a single field and the rewrite pass skips it.
                        writer.WriteLine();
                        writer.WriteLine("Horizontal Measurements label,Obtained Measurements" + (WithLimits != null ? ",Limits,Results" : ""));
                        WriteLine(EyeMeasurementLabel.HorizontalLeft, measurements[EyeMeasurementLabel.HorizontalLeft].value);
                        WriteLine(EyeMeasurementLabel.HorizontalMid, measurements[EyeMeasurementLabel.HorizontalMid].value);
                        WriteLine(EyeMeasurementLabel.HorizontalRight, measurements[EyeMeasurementLabel.HorizontalRight].value);
                        WriteLine(EyeMeasurementLabel.HalfBitPeriod, measurements[EyeMeasurementLabel.HalfBitPeriod].value);
                        WriteLine(EyeMeasurementLabel.EyeWidth, measurements[EyeMeasurementLabel.EyeWidth].value);
                        WriteLine(EyeMeasurementLabel.Fclk, measurements[EyeMeasurementLabel.Fclk].value);
                    }

                    // The second pass rereads the file just written and replaces each row that has
                    // limits with a version carrying a pass flag in a fourth field. Header lines
                    // fail Enum.TryParse and stay as written.
                    if (WithLimits != null && UpdateResultWithLimit)
                    {
                        string[] lines = File.ReadAllLines(file);
                        for (int i = 0; i < lines.Length; i++)
                        {
                            var parts = lines[i].Split(',');
                            // Every written measurement row has exactly three fields, because the
                            // third holds the limit text and unit even when both are empty. The
                            // switch alone therefore decides which rows change.
                            if (parts.Length >= 3 && Enum.TryParse(parts[0], out EyeMeasurementLabel label))
                            {
                                switch (label)
                                {
                                    case EyeMeasurementLabel.EyeAmplitude:
                                    case EyeMeasurementLabel.SNR:
                                    case EyeMeasurementLabel.Fclk:
                                    case EyeMeasurementLabel.HalfBitPeriod:
                                    case EyeMeasurementLabel.EyeWidth:
                                        bool pass = false;
                                        string limitStr = "";
                                        var (value, low, high, unit) = measurements[label];
                                        double measuredValue = value;
                                        // Outside simulation, magnitude data is scaled by 1000
                                        // before the limit check. An amplitude of 0.25 is then
                                        // judged and written as 250, while the first pass wrote
                                        // the raw 0.25.
                                        if (label == EyeMeasurementLabel.EyeAmplitude && WithLimits.IsMagData && FWAppObj.FWHost.TestcaseOrExerciser != AppRunningMode.Simulation)
                                            measuredValue *= 1000; // Convert to mV for magnitude data
                                        
                                        // A row with neither limit keeps pass false and an empty
                                        // limit text.
                                        if (low != null && high != null)
                                        {
                                            pass = measuredValue >= low && measuredValue <= high;
                                            limitStr = $"[ {low} ~ {high} ]";
                                        }
                                        else if (low != null)
                                        {
                                            pass = measuredValue >= low;
                                            limitStr = $"[ >= {low} ]";
                                        }
                                        else if (high != null)
                                        {
                                            pass = measuredValue <= high;
                                            limitStr = $"[ <= {high} ]";
                                        }
                                        unit = WithLimits != null ? unit : "";
                                        var _value = measuredValue.ToString("##0.####");
                                        lines[i] = $"{label},{_value},{limitStr}{unit},{pass}";
                                        break;
                                }
                            }
                        }
                        File.WriteAllLines(file, lines);
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }


        /// <summary>
        /// Deletes the empty directories.
        /// </summary>
        /// <param name="directory">The directory.</param>
        public static void DeleteEmptyDirectories(string directory)
        {
            // Works depth first, so children are cleaned before their parent is checked and a
            // chain of nested empty folders collapses in one call. The folder passed in is never
            // deleted itself.
            try
            {
                foreach (var subDir in Directory.GetDirectories(directory))
                {
                    DeleteEmptyDirectories(subDir);
                    if (Directory.GetFileSystemEntries(subDir).Length == 0)
                    {
                        Directory.Delete(subDir);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a folder in use, is logged at Info level and ends the scan
                // of the remaining siblings at that level.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Decodes the eye data.
        /// </summary>
        /// <param name="fName">Name of the f.</param>
        public EyeSignalDataASK DecodeEyeData(string fName)
        {
            // Resets the shared threshold state and clears the signal folder's files and empty
            // subfolders before decoding; the same clean-up runs again after the copy at the end.
            WelvoTra.MPP_Development.CurveMethodYth.Reset();
            ModuleHelperTPT.m_controllerHelper.DeleteAllSignalFiles();
            DeleteEmptyDirectories(AppFrameWork.FWAppObj.FWHost.DirSignalPath);

            // The configuration flag is stored on MPP_Helper; nothing in this class reads it back.
            bool isCurveMethodYthApplicable = AppFrameWork.FWAppObj.FWHost.ConfigurationFile
                .LoadCfgProperty(ConfigurationItem.ASK_EyeYthMethod, false);
            MPP_Helper.isCurveMethodYthApplicable = isCurveMethodYthApplicable;

            DateTime startTime = DateTime.Now;
            // Start and end times are logged at Error level, together with the total duration in
            // milliseconds.
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DecodeEyeData Start Time: {startTime:HH:mm:ss.fff}");
            EyeSignalDataASK eyeSignalData = null;
            try
            {
                string att_qiFileName = fName;
                string CapFileName = Path.GetFileNameWithoutExtension(att_qiFileName);
                // The per-capture folder sits beside the input file and is named after it without
                // the extension. An existing one is deleted with its contents and recreated, so
                // earlier results cannot mix in. The separator is a backslash.
                string _filewithAnalysisFolder = Path.GetDirectoryName(fName) + @"\" + CapFileName;
                if (!Directory.Exists(_filewithAnalysisFolder))
                {
                    Directory.CreateDirectory(_filewithAnalysisFolder);
                }
                else
                {
                    Directory.Delete(_filewithAnalysisFolder, true);
                    Directory.CreateDirectory(_filewithAnalysisFolder);
                }
                using (StreamReader qiFileRead = new StreamReader(att_qiFileName))
                {
                    processingFilters = new WelvoTra.MPP_Development.SignalProcessingFilters(CapFileName);
                    qISignalLane = new QISignalLane(CapFileName);
                    // The histogram path is a global setting fixed before decoding; if a file
                    // exists there afterwards, it is copied into the capture folder.
                    AppFrameWork.Constants.SignalHistPath = System.IO.Path.Combine(AppFrameWork.FWAppObj.FWHost.DirSignalPath, CapFileName + "_Hist_EYE.csv");
                    qISignalLane.ReadSignal(att_qiFileName, -1);
                    // Only the first RecordLength samples are decoded. A buffer shorter than that
                    // throws, the catch logs it, and the method returns null.
                    var _chunks = qISignalLane.m_Signal.DataChunkBuffer.ToList().GetRange(0, (int)qISignalLane.m_Signal.RecordLength);
                    // Fixed true, so the magnitude limit set is always the one applied.
                    bool IsMG1 = true;
                    
                    UpdateTestLimits(out var PhaseEyeResults, out var MagEyeResults);
                    var ResultLimits = PhaseEyeResults;
                    if (IsMG1)
                        ResultLimits = MagEyeResults;

                    eyeSignalData = DecodeEyeDataV2(_chunks, CapFileName, ResultLimits);
                }

                string analysisImagepath = System.IO.Path.Combine(AppFrameWork.FWAppObj.FWHost.DirSignalPath, CapFileName + "_EYE.jpg");
                string rawdataFilepath = Path.Combine(_filewithAnalysisFolder, CapFileName + "_RawData.csv");
                string SignalHistfilepath = Path.Combine(_filewithAnalysisFolder, CapFileName + "_Hist_EYE.csv");

                // Each copy runs only if its source exists, and it overwrites an earlier copy in
                // the capture folder.
                if (File.Exists(analysisImagepath))
                    File.Copy(analysisImagepath, Path.Combine(_filewithAnalysisFolder, CapFileName + "_EYE.jpg"), true);
                if (File.Exists(att_qiFileName))
                    File.Copy(att_qiFileName, rawdataFilepath, true);
                if (File.Exists(AppFrameWork.Constants.SignalHistPath))
                    File.Copy(AppFrameWork.Constants.SignalHistPath, SignalHistfilepath, true);

                string _debugInfoFolderpath = Path.Combine(AppFrameWork.FWAppObj.FWHost.DirSignalPath, @"EyeDebugInfo");
                DirectoryInfo sourceDir = new DirectoryInfo(AppFrameWork.FWAppObj.FWHost.DirSignalPath);
                DirectoryInfo destDir = new DirectoryInfo(_filewithAnalysisFolder);
                if (!Directory.Exists(destDir.FullName))
                    Directory.CreateDirectory(destDir.FullName);
                // Copies the signal folder into the capture folder through
                // AppController.CopyFilesRecursively, then clears its signal files and prunes its
                // empty subfolders.
                AppController.CopyFilesRecursively(sourceDir, destDir);
                ModuleHelperTPT.m_controllerHelper.DeleteAllSignalFiles();
                DeleteEmptyDirectories(AppFrameWork.FWAppObj.FWHost.DirSignalPath);

                DateTime endTime = DateTime.Now;
                TimeSpan duration = endTime - startTime;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DecodeEyeData End Time: {endTime:HH:mm:ss.fff}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DecodeEyedata Execution time : {duration.TotalMilliseconds} ms");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
            // Null when the decode failed or no candidate threshold could be measured.
            return eyeSignalData;
        }
        /// <summary>
        /// Both limit sets are fixed literals. The catch assigns null to both so the out parameters
        /// are always set, and callers then produce limit-free reports.
        /// </summary>
        void UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults)
        {
            try
            {
                PhaseEyeResults = new EyeResultsLimits(3, 13, false, -1, 0.75);
                MagEyeResults = new EyeResultsLimits(200, 13, true, 3, 0.75);
            }
            catch (Exception ex)
            {
                PhaseEyeResults = null;
                MagEyeResults = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));

            }
        }
        /// <summary>
        /// Writes "&lt;strFilename&gt;_RawMeasure_EYE.csv": five key rows of sigma and Yth values,
        /// a blank line, then one row per index across the five sample lists. VerticalEyeMeas and
        /// HorizontalEyeMeas must already be set, since their lists are read before the file is
        /// opened.
        /// </summary>
        private void UpdateRawMeasureValuesToCSV(string strFilename,
            string destfolder, EyeSignalDataASK SignalData)
        {
            try
            {
                string file = Path.Combine(destfolder, strFilename + "_RawMeasure_EYE.csv");
                // Nothing is written when the data is null or VerifyFileLength rejects the path.
                if (StaticHelpers.VerifyFileLength(file) && SignalData != null)
                {
                    List<double> Shi = SignalData.VerticalEyeMeas.SHi;
                    List<double> Slo = SignalData.VerticalEyeMeas.SLo;
                    List<double> SLeft = SignalData.HorizontalEyeMeas.S1;
                    List<double> SRight = SignalData.HorizontalEyeMeas.S2;
                    List<double> SMid = SignalData.HorizontalEyeMeas.S_mid;
                    using (StreamWriter writer = new StreamWriter(file))
                    {
                        writer.WriteLine("SigmaHigh," + SignalData.VerticalEyeMeas?.SigmaHi.ToString("##0.####"));
                        writer.WriteLine("SigmaLow," + SignalData.VerticalEyeMeas?.SigmaLo.ToString("##0.####"));
                        writer.WriteLine("SigmaT1," + SignalData.HorizontalEyeMeas?.Sigmat1.ToString("##0.####"));
                        writer.WriteLine("SigmaT2," + SignalData.HorizontalEyeMeas?.Sigmat2.ToString("##0.####"));
                        writer.WriteLine("Yth," + SignalData.VerticalEyeMeas?.Yth.ToString("##0.####"));
                        writer.WriteLine();
                        // Find the maximum count among all lists
                        int maxCount = Math.Max(Math.Max(Shi.Count, Slo.Count), Math.Max(SLeft.Count, Math.Max(SRight.Count, SMid.Count)));

                        // Write the header
                        writer.WriteLine("Shi_values,Slo_values,SLeft_values,SRight_values,SMid_values");

                        // The lists can differ in length, so rows run to the longest list and
                        // shorter lists leave empty cells. With 3 high samples and 5 low samples,
                        // rows 4 and 5 have an empty first cell.
                        for (int i = 0; i < maxCount; i++)
                        {
                            // These cells use default ToString at full precision, unlike the
                            // four-decimal key rows above.
                            string shiValue = i < Shi.Count ? Shi[i].ToString() : "";
                            string sloValue = i < Slo.Count ? Slo[i].ToString() : "";
                            string sleftValue = i < SLeft.Count ? SLeft[i].ToString() : "";
                            string srightValue = i < SRight.Count ? SRight[i].ToString() : "";
                            string smidValue = i < SMid.Count ? SMid[i].ToString() : "";

                            writer.WriteLine(shiValue + "," + sloValue + "," + sleftValue + "," + srightValue + "," + smidValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Scans the dictionary in its enumeration order and assumes the times rise along it. For a
        /// start it returns the last entry before the first time at or above expTime; otherwise it
        /// returns the first entry after expTime. With {0:100, 1:200, 2:300} and expTime 250, start
        /// gives (1, 200) and stop gives (2, 300). Null comes back when no entry qualifies.
        /// </summary>
        public Tuple<int, long> GetSampleIndex(Dictionary<int, long> data, bool isStart, long expTime)
        {
            Tuple<int, long> startdata = null;
            try
            {
                if (isStart)
                {
                    foreach (var item in data)
                    {
                        if (item.Value < expTime)
                        {
                            startdata = Tuple.Create(item.Key, item.Value);
                        }
                        else
                        {
                            // The scan ends at the first time at or above the limit, so later
                            // smaller times are never considered.
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var item in data)
                    {
                        if (item.Value > expTime)
                        {
                            startdata = Tuple.Create(item.Key, item.Value);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}{ex}");
            }
            return startdata;
        }

        /// <summary>
        /// A single-threshold variant. It measures only the vertical eye, at the midpoint between
        /// the lane's LowValue and HighValue, with no candidate search, no horizontal measurement
        /// and no files.
        /// </summary>
        public EyeSignalDataASK DecodeEyeVerticalMeasurements(List<double> chData, string pktInfo = "")
        {
            EyeSignalDataASK eyeSignalData = null;
            try
            {
                processingFilters = new WelvoTra.MPP_Development.SignalProcessingFilters(pktInfo);
                processingFilters.Inforequired.Add(WelvoTra.MPP_Development.SignalProcessingFilters.BitShiftDesc.DecodedData, chData.ToArray());

                List<double> bsFilterOutput = null;
                if (FWAppObj.FWHost.TestcaseOrExerciser == AppRunningMode.Offline)
                {
                    // Offline data is smoothed with a median filter of width 32 before the lane is
                    // built; live data goes straight to the lane.
                    var medianFilterOutput = processingFilters.ApplyMedianFilter(chData.ToArray(), 32);
                    bsFilterOutput = processingFilters.BitShiftFilter(medianFilterOutput, pktInfo);
                    qISignalLane = processingFilters.InitializeQiSignalData(medianFilterOutput.ToList(), pktInfo, true);
                    processingFilters.WriteFiltersInfo();
                }
                else
                    qISignalLane = processingFilters.InitializeQiSignalData(chData, pktInfo, true);

                eyeSignalData = new EyeSignalDataASK(qISignalLane);

                UpdateMinandMaxValue(eyeSignalData);
                // Midpoint example: LowValue 0.2 and HighValue 1.0 give 0.6. UpdateMinandMaxValue
                // sets Min and Max, not these, so the midpoint uses whatever Low and High the lane
                // was initialized with.
                double yth_value = qISignalLane.m_Signal.LowValue + ((qISignalLane.m_Signal.HighValue - qISignalLane.m_Signal.LowValue) / 2);

                eyeSignalData.Get_SHi_SLo(yth_value, out var _shi, out var _slo);
                eyeSignalData.VerticalEyeMeas = new EyeVerticalMeasurementsASK(yth_value, _shi.Values.ToList(), _slo.Values.ToList());

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return eyeSignalData;
        }


        public EyeSignalDataASK DecodeEyeDataV2(List<double> chData, string pktInfo = "", EyeResultsLimits WithLimits = null)
        {
            // Resets the shared threshold state before any candidate is computed.
            WelvoTra.MPP_Development.CurveMethodYth.Reset();
            DateTime startTime = DateTime.Now;
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DecodeEyeDataV2 Start Time: {startTime:HH:mm:ss.fff}");
            EyeSignalDataASK eyeSignalData = null;
            try
            {
                processingFilters = new WelvoTra.MPP_Development.SignalProcessingFilters(pktInfo);
                // The unfiltered samples are recorded under DecodedData before any filtering,
                // alongside the later intermediate arrays.
                processingFilters.Inforequired.Add(WelvoTra.MPP_Development.SignalProcessingFilters.BitShiftDesc.DecodedData, chData.ToArray());

                List<double> bsFilterInput = chData.ToList();
                // Offline captures get an optional moving average and then the bit-shift filter.
                // Otherwise the raw samples go on unfiltered, and the lane set in the else branch
                // is replaced once a candidate is measured.
                if (FWAppObj.FWHost.TestcaseOrExerciser == AppRunningMode.Offline)
                {
                    // The moving-average width comes from the analyzer dialog property, and zero
                    // or less skips averaging. When averaging is used, the averaged series is also
                    // recorded.
                    int csi = (int)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ASK_SignalAnalyzer_Dialog_MovingAverage);
                    if (csi > 0)
                    {
                        bsFilterInput = SignalProcessingFilters.GetMovingAveragesUpdate(bsFilterInput, csi);
                        processingFilters.Inforequired.Add(WelvoTra.MPP_Development.SignalProcessingFilters.BitShiftDesc.MovingAverage, bsFilterInput.ToArray());
                    }

                    // chkMP is fixed false, so offline data always goes through the bit-shift
                    // filter.
                    bool chkMP = false;// is live capture, no need to perform filters
                    if (!chkMP)
                        bsFilterInput = processingFilters.BitShiftFilter(bsFilterInput.ToArray(), pktInfo);
                }
                else
                    qISignalLane = processingFilters.InitializeQiSignalData(bsFilterInput, pktInfo, true);

                // Yth
                var ythList = ComputeYth(pktInfo, bsFilterInput, YthMethod.CompleteAverage);

                // ComputeYth returns five candidates in this order: base, +5%, -5%, +10% and -10%
                // of the eye amplitude. An empty list means no base could be found, and the method
                // then returns null without plotting.
                List<EyeSignalDataASK> eyemeasurementSigData = new List<EyeSignalDataASK>();
                EyeSignalDataASK passedEyeSigData = null;
                if (ythList?.Count > 0)
                {
                    DateTime startTimeTemp = DateTime.Now;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Measurement Start Time : {startTimeTemp:HH:mm:ss.fff}");
                    for (int i = 0; i < ythList.Count; i++)
                    {
                        // Each call overwrites qISignalLane and CurveMethodYth.YthValue. After the
                        // loop they describe the last candidate measured, which in the fallback
                        // case may not be the one selected.
                        var eyePlotSigData = ComputeEyeMeasurements(pktInfo, ythList, i, bsFilterInput, WithLimits);

                        // The first candidate meeting both the SNR lower limit and the
                        // half-eye-width lower limit wins, and the rest are skipped. These lifted
                        // comparisons are false when WithLimits or a limit is null, so in that
                        // case every candidate is measured.
                        if (eyePlotSigData != null && eyePlotSigData.VerticalEyeMeas?.SNR >= WithLimits?.VM_SNR_Min && eyePlotSigData.HorizontalEyeMeas?.HalfEyeWidth >= WithLimits?.HalfBitWidth_Min)
                        {
                            // Passed Criteria
                            passedEyeSigData = eyePlotSigData;
                            break;
                        }
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"TPT Eye Yth#ite-{i}");
                        if (eyePlotSigData != null)
                            eyemeasurementSigData.Add(eyePlotSigData);
                    }
                    if (passedEyeSigData == null)
                    {
                        // If no record exceeds above criteria, use the record with the highest SNR and width.
                        double snrMax = double.MinValue;
                        // The fallback takes a record only when it beats the current best on both
                        // SNR and width at once. With A (SNR 10, width 0.3), B (12, 0.25) and C
                        // (11, 0.35) in that order, A is taken, B is rejected for width, and C
                        // replaces A.
                        double widthMax = double.MinValue;
                        foreach (var item in eyemeasurementSigData)
                        {
                            if (item.VerticalEyeMeas.SNR > snrMax && item.HorizontalEyeMeas.HalfEyeWidth > widthMax)
                            {
                                snrMax = item.VerticalEyeMeas.SNR;
                                widthMax = item.HorizontalEyeMeas.HalfEyeWidth;
                                passedEyeSigData = item;
                            }
                        }
                    }
                    DateTime endTimeTemp = DateTime.Now;
                    TimeSpan durationTemp = endTimeTemp - startTimeTemp;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Measurement End Time : {endTimeTemp:HH:mm:ss.fff}");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Measurement Execution time : {durationTemp.TotalMilliseconds} ms");
                    // If every candidate failed, the choice is null; the plot step then does
                    // nothing and the method returns null.
                    PlotEyeDiagram(pktInfo, WithLimits, passedEyeSigData);
                    eyeSignalData = passedEyeSigData;
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
            DateTime endTime = DateTime.Now;
            TimeSpan duration = endTime - startTime;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DecodeEyeDataV2 End Time: {endTime:HH:mm:ss.fff}");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"DecodeEyeDataV2 Execution time : {duration.TotalMilliseconds} ms");
            return eyeSignalData;
        }

        public static void GenerateSmoothLinePlot(string inputCsvPath, string outputImagePath)
        {
            // Each line is split on commas with no quote handling. The first line supplies the
            // series names, and at least one data line is needed.
            string[] lines = System.IO.File.ReadAllLines(inputCsvPath);
            if (lines.Length < 2)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "CSV has no data.");
                return;
            }

            string[] headersRow = lines[0].Split(',');
            int numColumns = headersRow.Length;

            var columnData = new List<List<double>>();
            for (int i = 0; i < numColumns; i++)
                columnData.Add(new List<double>());

            foreach (string line in lines.Skip(1))
            {
                string[] values = line.Split(',');
                for (int i = 0; i < numColumns; i++)
                {
                    // Cells that are missing or fail double.TryParse under the current culture
                    // become NaN placeholders, so every column keeps one entry per data row.
                    if (i < values.Length && double.TryParse(values[i], out double val))
                        columnData[i].Add(val);
                    else
                        columnData[i].Add(double.NaN);
                }
            }

            var chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            chart.Size = new Size(1200, 600);
            var area = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            chart.ChartAreas.Add(area);

            // Grid styling
            area.AxisX.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            area.AxisY.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            area.BackColor = System.Drawing.Color.White;

            // Set chart title
            chart.Titles.Add(new Title("Chart Title", Docking.Top));

            // Color palette for lines
            var colors = new[] { System.Drawing.Color.Blue, System.Drawing.Color.Green, System.Drawing.Color.Red,
                         System.Drawing.Color.Orange, System.Drawing.Color.Purple,
                         System.Drawing.Color.Brown, System.Drawing.Color.DarkCyan,
                         System.Drawing.Color.Magenta, System.Drawing.Color.DarkOliveGreen, System.Drawing.Color.DarkOrange };
            // The palette is cut to a single blue, so colIdx % 1 is always 0 and every series is
            // drawn blue.
            colors = new[] { System.Drawing.Color.Blue };
            for (int colIdx = 0; colIdx < numColumns; colIdx++)
            {
                string baseName = headersRow[colIdx];
                string seriesName = baseName;
                int suffix = 1;
                // Repeated header names get a numeric suffix, so two "Yth" columns become "Yth"
                // and "Yth_1" and the chart never receives a duplicate name.
                while (chart.Series.IndexOf(seriesName) != -1)
                {
                    seriesName = $"{baseName}_{suffix}";
                    suffix++;
                }
                var series = new System.Windows.Forms.DataVisualization.Charting.Series(seriesName)
                {
                    ChartType = SeriesChartType.Line,
                    BorderWidth = 2,
                    Color = colors[colIdx % colors.Length],
                    SmartLabelStyle = { Enabled = true },
                    MarkerStyle = MarkerStyle.None
                };

                // X is the data-row index, so skipping NaN cells leaves gaps without shifting the
                // remaining points.
                for (int i = 0; i < columnData[colIdx].Count; i++)
                {
                    double yVal = columnData[colIdx][i];
                    if (!double.IsNaN(yVal))
                        series.Points.AddXY(i, yVal);
                }
                chart.Series.Add(series);
            }

            // The image is always saved as PNG, whatever extension the path carries.
            chart.SaveImage(outputImagePath, ChartImageFormat.Png);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Smooth line chart saved to: " + outputImagePath);
        }

        /// <summary>
        /// Same parsing and series naming as GenerateSmoothLinePlot, but with the chart's default
        /// series styling, no title and no grid colours.
        /// </summary>
        public static void GeneratePlot(string inputCsvPath, string outputImagePath)
        {
            string[] lines = System.IO.File.ReadAllLines(inputCsvPath);
            if (lines.Length < 2)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CSV has no data.");
                return;
            }

            string[] headersRow = lines[0].Split(',');
            int numColumns = headersRow.Length;

            var columnData = new List<List<double>>();
            for (int i = 0; i < numColumns; i++)
                columnData.Add(new List<double>());

            foreach (string line in lines.Skip(1))
            {
                string[] values = line.Split(',');
                for (int i = 0; i < numColumns; i++)
                {
                    if (i < values.Length && double.TryParse(values[i], out double val))
                        columnData[i].Add(val);
                    else
                        columnData[i].Add(double.NaN);
                }
            }

            var chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            chart.Size = new System.Drawing.Size(1200, 600);
            var area = new ChartArea();
            chart.ChartAreas.Add(area);

            for (int colIdx = 0; colIdx < numColumns; colIdx++)
            {
                string baseName = headersRow[colIdx];
                string seriesName = baseName;
                int suffix = 1;
                while (chart.Series.IndexOf(seriesName) != -1)
                {
                    seriesName = $"{baseName}_{suffix}";
                    suffix++;
                }
                var series = new System.Windows.Forms.DataVisualization.Charting.Series(seriesName);
                for (int i = 0; i < columnData[colIdx].Count; i++)
                {
                    double yVal = columnData[colIdx][i];
                    if (!double.IsNaN(yVal))
                        series.Points.AddXY(i, yVal);
                }
                chart.Series.Add(series);
            }

            chart.SaveImage(outputImagePath, ChartImageFormat.Png);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Chart saved to: " + outputImagePath);
        }

        private void ExportResultsToCsv(List<EyeSignalDataASK> eyemeasurementSigData,
            string pktInfo, EyeSignalDataASK passedEyeSigData)
        {

            // The file name is the first record's bit-list path with "_BitList_EYE" replaced by
            // "_YthDebug_EYE". An empty list makes FirstOrDefault return null and throws, and with
            // no try here the exception reaches the caller.
            string EyePath = MPPTPTMDMA3Helper.GetEYEFolderPath(pktInfo, true);
            string csvFileName = Path.GetFileName(eyemeasurementSigData.FirstOrDefault().QISignal.BitListFilePath).Replace("_BitList_EYE", "_YthDebug_EYE");
            // Create full path for the CSV file
            string csvFilePath = System.IO.Path.Combine(EyePath, csvFileName);


            using (var writer = new StreamWriter(csvFilePath))
            {
                // Each row carries an eighth field beyond the seven headings: "Selected" for the
                // chosen record and empty otherwise.
                writer.WriteLine("Amplitude,Modulation Index,SNR,Half bit period,Eye width,Fclk,Yth");

                foreach (var sigData in eyemeasurementSigData)
                {
                    string markSelected = passedEyeSigData == sigData ? "Selected" : "";
                    // Modulation index is the drop from high to low as a percentage of the high
                    // amplitude: high 1.0 and low 0.6 give 40.
                    var modindex = ((sigData.VerticalEyeMeas.Amplitudehigh - sigData.VerticalEyeMeas.AmplitudeLow) / sigData.VerticalEyeMeas.Amplitudehigh) * 100;
                    writer.WriteLine($"{sigData.VerticalEyeMeas.EyeAmplitude}," +
                    $"{modindex}," +
                    $"{sigData.VerticalEyeMeas.SNR}," +
                    $"{sigData.HorizontalEyeMeas.HalfBitPeriod}," +
                    $"{sigData.HorizontalEyeMeas.HalfEyeWidth}," +
                    $"{sigData.HorizontalEyeMeas.Fclk}," +
                    $"{sigData.VerticalEyeMeas.Yth}," +
                    $"{markSelected}");
                }
            }
        }
        /// <summary>
        /// Draws the chosen eye through EYETestModule. Only in tuning mode does it also write the
        /// raw and result CSVs, and it writes them to the main eye folder rather than a
        /// per-candidate one.
        /// </summary>
        private void PlotEyeDiagram(string pktInfo, EyeResultsLimits WithLimits, EyeSignalDataASK eyeplotSignalData)
        {
            if (eyeplotSignalData != null)
            {
                string strFilename = "Eye" + pktInfo;
                string destfolder = MPPTPTMDMA3Helper.GetEYEFolderPath(pktInfo, true);
                EYETestModule ksDataDisplay = new EYETestModule(strFilename);
                ksDataDisplay.PlotEyeDiagram(eyeplotSignalData);
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ASK_SignalAnalyzer_EnableTuningMode))
                {
                    UpdateRawMeasureValuesToCSV(strFilename, destfolder, eyeplotSignalData);
                    WriteEyeDataToCSV(eyeplotSignalData, WithLimits, strFilename, destfolder, true);
                }
            }
        }
        /// <summary>
        /// Measures one candidate. It publishes ythList[i] as the shared threshold and rebuilds the
        /// lane with i + 1, the same 1-based number that names this candidate's eye folder. That
        /// candidate's raw and result CSVs are written to that folder whether or not tuning mode is
        /// on.
        /// </summary>
        private EyeSignalDataASK ComputeEyeMeasurements(string pktInfo, List<double> ythList, int i, List<double> bsFilterOutput, EyeResultsLimits WithLimits)
        {
            EyeSignalDataASK eyeplotSignalData = null;
            try
            {
                // Must be set before InitializeQiSignalDataV2 and the inner measurement, which
                // reads this shared threshold.
                WelvoTra.MPP_Development.CurveMethodYth.YthValue = ythList[i];
                qISignalLane = processingFilters.InitializeQiSignalDataV2(bsFilterOutput, pktInfo, true, true, i + 1);
                processingFilters.WriteFiltersInfo();
                eyeplotSignalData = new EyeSignalDataASK(qISignalLane);
                UpdateMinandMaxValue(eyeplotSignalData);
                ComputeEyeMeasurements(eyeplotSignalData);
                string strFilename = "Eye" + pktInfo;
                string destfolder = MPPTPTMDMA3Helper.GetEYEFolderPath(pktInfo, true, i + 1);
                UpdateRawMeasureValuesToCSV(strFilename, destfolder, eyeplotSignalData);
                WriteEyeDataToCSV(eyeplotSignalData, WithLimits, strFilename, destfolder, true);

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
                // On failure, the partial result survives only if its horizontal measurement
                // already exists; otherwise null tells the caller to skip this candidate.
                if (eyeplotSignalData?.HorizontalEyeMeas == null)
                    eyeplotSignalData = null;
            }
            return eyeplotSignalData;
        }
        /// <summary>
        /// Has no try of its own, so exceptions go to the calling overload's catch. It reads
        /// qISignalLane for the sample rate, so that field must still hold the lane this data was
        /// built from.
        /// </summary>
        private void ComputeEyeMeasurements(EyeSignalDataASK eyePlotSigData)
        {
            // Compute your measurements here
            double yth_value = WelvoTra.MPP_Development.CurveMethodYth.YthValue;
            eyePlotSigData.Get_SHi_SLo(yth_value, out var _shi, out var _slo);
            eyePlotSigData.VerticalEyeMeas = new EyeVerticalMeasurementsASK(yth_value, _shi.Values.ToList(), _slo.Values.ToList());

            // The horizontal split uses the threshold the vertical result now reports, so both
            // halves of the measurement share one threshold.
            yth_value = eyePlotSigData.VerticalEyeMeas.Yth;
            eyePlotSigData.Get_SLeft_SRight(yth_value, out var SLeft, out var SRight, out var SMid);
            eyePlotSigData.HorizontalEyeMeas = new EyeHorizontalMeasurementsASK(qISignalLane.m_Signal.SampleRate, yth_value, SLeft, SRight, SMid);
        }
        private List<double> ComputeYth(string pktInfo, List<double> bsFilterOutput, YthMethod ythMethod)
        {
            List<double> ythList = new List<double>();
            try
            {
                // This local hides the qISignalLane field, so working out the threshold never
                // changes the lane the measurement steps use.
                var qISignalLane = processingFilters.InitializeQiSignalDataV2(bsFilterOutput, pktInfo, false, false, -1);
                double yth_value = 0;

                if (qISignalLane != null)
                {
                    switch (ythMethod)
                    {
                        case YthMethod.CompleteAverage:
                            // Mean of all filtered samples, including both bits and gaps.
                            yth_value = bsFilterOutput.Average();
                            break;
                        case YthMethod.PacketAverage:
                            {
                                qISignalLane = processingFilters.InitializeQiSignalDataV2(bsFilterOutput, pktInfo, true, false, -1);
                                var eyeplotSignalData = new EyeSignalDataASK(qISignalLane);
                                var bitlist = new List<QIBitList>();
                                bitlist.AddRange(eyeplotSignalData.BitList);

                                // Mean of the filtered samples from the first bit's start to the
                                // last bit's stop, so lead-in and trailing samples do not count.
                                // An empty bit list throws at First, and the exception is logged.
                                yth_value = bsFilterOutput.ToList().GetRange((int)bitlist.First().StartBitIndex, (int)(bitlist.Last().StopBitIndex - bitlist.First().StartBitIndex)).Average();

                                break;
                            }
                        case YthMethod.HighLowMethod:
                            yth_value = qISignalLane.m_Signal.LowValue + (qISignalLane.m_Signal.HighValue - qISignalLane.m_Signal.LowValue) / 2;
                            break;
                        case YthMethod.CurrentMethodV1:
                            yth_value = WelvoTra.MPP_Development.CurveMethodYth.OptimumCrossingThreshold(qISignalLane);
                            break;
                        case YthMethod.CurrentMethodV2:
                            {
                                var _qISignalLane = processingFilters.InitializeQiSignalDataV2(bsFilterOutput, pktInfo, true, false, -1);
                                var eyeplotSignalDataForCM2 = new EyeSignalDataASK(_qISignalLane);
                                yth_value = WelvoTra.MPP_Development.CurveMethodYth_M2.OptimumCrossingThreshold(_qISignalLane, eyeplotSignalDataForCM2);
                                break;
                            }
                        case YthMethod.HighLowWithAverage:
                            {
                                // Keeps the samples between LowValue and MaxValue. If none
                                // qualify, Average throws, the error is logged, and the method
                                // returns an empty list.
                                var list = qISignalLane.m_Signal.DataChunkBuffer.Where(x => x >= qISignalLane.m_Signal.LowValue && x <= qISignalLane.m_Signal.MaxValue);
                                var temp = list?.ToList() ?? new List<double>();
                                yth_value = temp.Average();
                                break;
                            }
                    }

                    // Offsets scale with the span from Low to High. A base of 0.5 with High 1.0
                    // and Low 0.2 gives a span of 0.8 and candidates 0.5, 0.54, 0.46, 0.58 and
                    // 0.42, tried in that order.
                    double eyeAmp = qISignalLane.m_Signal.HighValue - qISignalLane.m_Signal.LowValue;

                    ythList.Add(yth_value);
                    ythList.Add(yth_value + eyeAmp * 0.05);
                    ythList.Add(yth_value - eyeAmp * 0.05);
                    ythList.Add(yth_value + eyeAmp * 0.1);
                    ythList.Add(yth_value - eyeAmp * 0.1);
                    // The base value, not a candidate, stays as the shared threshold until the
                    // first measurement overwrites it.
                    WelvoTra.MPP_Development.CurveMethodYth.YthValue = yth_value;
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(ex));
            }
            // Empty when the lane could not be built or any step above failed, because candidates
            // are added only after the base value is known.
            return ythList;
        }
    }
}
