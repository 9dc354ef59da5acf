/*
 * Collects streamed power-measurement samples, given as a key and a text value, into per-key
 * string lists held on the shared FWAppObj.FWHost models, and writes power and impedance data to
 * CSV files. Incoming values are routed by enum type into calibration dictionaries, or appended to
 * the chart buffer. When the host is busy, the chart buffer is mirrored into a table copy holding
 * the last 100 values per key, and it is halved once it reaches the configured sample count.
 * Min/max folding keeps the two extreme PFO samples of each group of four, in timestamp order. The
 * static newDataBuffer keeps partial groups between calls. Most methods catch exceptions and only
 * log them, so callers get no failure signal.
 */
using AppFrameWork;
using AppFrameWork.PacketStreaming;
using AppFrameWork.PacketStreaming.ImpedanceData;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace AppFrameWork.PacketStreaming.PowerData
{
    public class PowerDataModelHelperMtds
    {
        /// <summary>
        /// Maps DictKey to a T enum value through its test-description attribute, then uses the
        /// simple name of enumType to pick the target dictionary. A type name that matches no case
        /// leaves every dictionary unchanged.
        /// </summary>
        public static void UpdatePowerDataToPintList<T>(string DictKey, string DictValue, Type enumType)
        {
            try
            {
                T enumName = EnumHelper.GetEnumBasedOnAttribute<T>(DictKey, TestCaseAttributes.TEST_DESCRIPTION);

                if (Enum.IsDefined(enumType, enumName))
                {
                    // The case labels are compared with enumType.Name, so they must match the enum
                    // type names exactly, with no namespace.
                    switch (enumType.Name)
                    {
                        case "XCEWindowField":
                            AddOrUpdateDictionary(FWAppObj.FWHost.PowerDataModel.XceWindowData, DictKey, DictValue);
                            break;
                        case "PowerFieldTPT":
                            // PowerFieldTPT samples are stored only while calibration assertions
                            // are enabled; otherwise they are dropped without any log entry.
                            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_Calibration_Assertions))
                            {
                                AddOrUpdateDictionary(FWAppObj.FWHost.PowerDataModel.MplaExcelData, DictKey, DictValue);
                            }
                            break;
                        case "PowerFieldTPT25W":
                            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_Calibration_Assertions))
                            {
                                AddOrUpdateDictionary(FWAppObj.FWHost.PowerDataModel.MplaExcelData25W, DictKey, DictValue);
                            }
                            break;
                        case "QandFfieldTPT25W":
                            AddOrUpdateDictionary(FWAppObj.FWHost.PowerDataModel.QandFExcelDataModels25W, DictKey, DictValue);
                            break;
                        case "FsMeasurementAnalogPing":                        
                            AddOrUpdateDictionary(FWAppObj.FWHost.PowerDataModel.FsMeasurementDataModel, DictKey, DictValue);
                            break;
                        case "FsMeasurementDigitalPing":
                            AddOrUpdateDictionary(FWAppObj.FWHost.PowerDataModel.FsMeasurementDigitalPingDataModel, DictKey, DictValue);
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Only the class and method name are logged, and the exception is swallowed, so a
                // key with no matching enum value simply stores nothing.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Appends value to the list under key, creating a one-element list the first time the key
        /// is seen. Each key therefore collects all of its values in arrival order, duplicates
        /// included.
        /// </summary>
        private static void AddOrUpdateDictionary(Dictionary<object, List<string>> dictionary, string key, string value)
        {
            try
            {
                if (dictionary.ContainsKey(key))
                {
                    dictionary[key].Add(value);
                }
                else
                {
                    dictionary.Add(key, new List<string> { value });
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Appends one value to the chart buffer under its key. A numeric value on a timestamp key
        /// also moves the chart's time window. While the host is BUSY, it then refreshes the table
        /// copy and halves the buffer once it is full.
        /// </summary>
        public static void UpdatePowerChartDataPointsIntoList(string DictKey, string DictValue)
        {
            var powerDataPoint = FWAppObj.FWHost.PowerChartDataModel.powerDataPoint;
            var tablepowerdataPoint = FWAppObj.FWHost.PowerChartDataModel.powerDataPointForTable;

            bool LogErrorOnce = false;

            try
            {
                
                if (powerDataPoint.ContainsKey(DictKey))
                {
                    powerDataPoint[DictKey].Add(DictValue);
                    // Non-numeric values are still stored; they just never update the time window.
                    if (double.TryParse(DictValue, out double value))
                    {
                        if (CheckTimeStampKey(DictKey))
                        {
                            FWAppObj.FWHost.PowerChartDataModel.stopTimeStamp = value;
                        }
                    }                
                }
                else
                {

                    // The first timestamp sets both start and stop to the same value, so the
                    // window spans zero until a second timestamp arrives and moves stopTimeStamp.
                    powerDataPoint.Add(DictKey, new List<string> { DictValue });
                    if (double.TryParse(DictValue, out double newvalue))
                    {
                        if (CheckTimeStampKey(DictKey))
                        {
                            FWAppObj.FWHost.PowerChartDataModel.startTimeStamp = newvalue;
                            FWAppObj.FWHost.PowerChartDataModel.stopTimeStamp = newvalue;
                        }
                    }
                }

                if (FWAppObj.FWHost.HostState == HostState.BUSY)
                {
                    UpdateDatapointForTable(powerDataPoint, tablepowerdataPoint, 100);
                    // A key was just added or extended, so the dictionary is not empty here. The
                    // length of the last enumerated key's list stands in for the fill level of the
                    // whole buffer.
                    var datacount = powerDataPoint.LastOrDefault().Value.Count;
                    // Example: with sampleCount 1000, the list reaches 1000 entries and is halved
                    // to 500 by even-index folding, then grows back to 1000 and is halved again,
                    // with bufferResetDone set each time.
                    if (datacount >= FWAppObj.FWHost.PowerChartDataModel.sampleCount)
                    {
                        FWAppObj.FWHost.PowerChartDataModel.bufferResetDone = true;
                        DataFoldingApproach1_Evenindex(powerDataPoint);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }

        /// <summary>
        /// Rebuilds datapointforTable from scratch so that keys removed from the source disappear
        /// too. Each key gets a new list holding at most its last maxCount values, so later appends
        /// to the source do not change the table.
        /// </summary>
        private static void UpdateDatapointForTable(Dictionary<object, List<string>> datapoint,Dictionary<object, List<string>> datapointforTable,int maxCount)
        {
            try
            {
                datapointforTable.Clear();
                foreach (var pair in datapoint)
                {
                    if (pair.Value.Count <= maxCount)
                    {
                        datapointforTable[pair.Key] = new List<string>(pair.Value);
                    }
                    else
                    {
                        // Example: 250 values with maxCount 100 gives Skip(150).Take(100), which
                        // keeps indexes 150 to 249.
                        datapointforTable[pair.Key] = pair.Value.Skip(pair.Value.Count - maxCount).Take(maxCount).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// True when DictKey equals the timestamp description of any of the three power enums; the
        /// comparison is exact and case-sensitive, and the descriptions are looked up on every
        /// call.
        /// </summary>
        private static bool CheckTimeStampKey(string DictKey)
        {
            return DictKey == EnumHelper.GetEnumDescription(POWERFieldBPPTPT.TimeStamp, true) ||
                   DictKey == EnumHelper.GetEnumDescription(PowerFieldTPT.Timestamp, true) ||
                   DictKey == EnumHelper.GetEnumDescription(PowerFieldTPT25W.Timestamp, true);
        }

        /// <summary>
        /// Same exact match as CheckTimeStampKey, but against the three PFO descriptions.
        /// </summary>
        private static bool CheckPFOKey(string DictKey)
        {
            return DictKey == EnumHelper.GetEnumDescription(POWERFieldBPPTPT.PFO, true) ||
                   DictKey == EnumHelper.GetEnumDescription(PowerFieldTPT.PFO, true) ||
                   DictKey == EnumHelper.GetEnumDescription(PowerFieldTPT25W.PFO, true);
        }

        /// <summary>
        /// Matches the power column, which is ReceivedPwr in the BPP enum and RectifiedPower in
        /// both TPT enums.
        /// </summary>
        private static bool CheckPowerKey(string DictKey)
        {
            return DictKey == EnumHelper.GetEnumDescription(POWERFieldBPPTPT.ReceivedPwr, true) ||
                   DictKey == EnumHelper.GetEnumDescription(PowerFieldTPT.RectifiedPower, true) ||
                   DictKey == EnumHelper.GetEnumDescription(PowerFieldTPT25W.RectifiedPower, true);
        }

        /// <summary>
        /// Keeps the entries at indexes 0, 2, 4 and so on of every list; for example, 5 values
        /// become 3. Each key is thinned on its own.
        /// </summary>
        private static void DataFoldingApproach1_Evenindex(Dictionary<object, List<string>> datapoint)
        {
            try
            {
                // The keys are copied with ToList because assigning into the dictionary while
                // enumerating its live Keys collection would throw.
                foreach (var key in datapoint.Keys.ToList())
                {
                    
                    var filteredData = datapoint[key]
                                        .Where((value, index) => index % 2 == 0) 
                                        .ToList();
                    datapoint[key] = filteredData;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, $"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }
     
        /// <summary>
        /// Splits the lists into consecutive groups of four by index. In each group it finds the
        /// positions of the smallest and largest PFO values and keeps those two positions from
        /// every key, so all columns stay paired and the data roughly halves.
        /// </summary>
        public static void DataFoldingApproach2_MinMax(Dictionary<object, List<string>> inputData)
        {
            
            try
            {
                if (inputData == null || inputData.Count == 0) return;

                object keyTimestamp = inputData.Keys.FirstOrDefault(key =>
                  key is string strKey && CheckTimeStampKey(strKey));

                object keyPFO = inputData.Keys.FirstOrDefault(key =>
                  key is string strKey && CheckPFOKey(strKey));

                // Folding runs only when both a timestamp key and a PFO key exist and the PFO list
                // holds at least sampleCount entries; otherwise inputData is left untouched.
                if (keyTimestamp == null || keyPFO == null || inputData[keyPFO].Count < FWAppObj.FWHost.PowerChartDataModel.sampleCount) return;

                List<string> pfoArray = inputData[keyPFO];
                List<string> timestampArray = inputData[keyTimestamp];

                // Initialize dictionary to store results filtered
                var min_maxdict = inputData.ToDictionary(pair => pair.Key, pair => new List<string>());
                // Example: 10 samples give groups starting at 0 and 4; the group at 8 has only two
                // entries and ends the loop, so each key keeps 4 values and the trailing samples
                // are discarded.
                for (int i = 0; i < pfoArray.Count; i += 4)
                {
                    var selectedPFO = pfoArray.Skip(i).Take(4).ToList();
                    var selectedTimestamps = timestampArray.Skip(i).Take(4).ToList();

                    if (selectedPFO.Count < 4)
                    {
                        break; 
                    }

                    // Example: PFO [3,9,1,5] with timestamps [10,11,12,13] gives min at index 2
                    // (t=12) and max at index 1 (t=11), which returns {1,2} and keeps PFO values 9
                    // and 1.
                    int[] minMaxIndices = GetMinMaxIndices(selectedPFO, selectedTimestamps);
                    foreach (var key in inputData.Keys)
                    {
                        var dataGroup = inputData[key].Skip(i).Take(4).ToList();
                        // A key with fewer values than PFO skips the groups it cannot fill, so its
                        // result list can be shorter than the others.
                        if (dataGroup.Count < 4)
                        {
                            continue;
                        }

                        foreach (var index in minMaxIndices)
                        {
                            min_maxdict[key].Add(dataGroup[index]);
                        }
                    }
                }
                // Each key is given a new list object, so code holding the old list references
                // still sees the unfolded data.
                foreach (var key in inputData.Keys.ToList())
                {
                    inputData[key] = min_maxdict[key];
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }

        /// <summary>
        /// Returns the min and max PFO positions within one group, with the earlier timestamp
        /// first. Strict comparisons keep the first occurrence on ties, and when all values are
        /// equal it returns {0,0}, so the same sample is kept twice. double.Parse throws on
        /// non-numeric text, and the caller's catch logs it.
        /// </summary>
        private static int[] GetMinMaxIndices(List<string> groupPFO, List<string> groupTimestamp)
        {
            double min = double.Parse(groupPFO[0]);
            double max = double.Parse(groupPFO[0]);
            int minIndex = 0;
            int maxIndex = 0;

            for (int i = 1; i < groupPFO.Count; i++)
            {
                double current = double.Parse(groupPFO[i]);

                if (current < min)
                {
                    min = current;
                    minIndex = i;
                }

                if (current > max)
                {
                    max = current;
                    maxIndex = i;
                }
            }

            double timestampMin = double.Parse(groupTimestamp[minIndex]);
            double timestampMax = double.Parse(groupTimestamp[maxIndex]);

            // If the two timestamps are equal, the max index comes first.
            return timestampMin < timestampMax ? new int[] { minIndex, maxIndex } : new int[] { maxIndex, minIndex };
        }

        /// <summary>
        /// A static staging area that keeps partial groups across calls until PFO, power and
        /// timestamp each hold four values.
        /// </summary>
        private static Dictionary<object, List<string>> newDataBuffer = new Dictionary<object, List<string>>();

        /// <summary>
        /// Buffers one value and, once the PFO, power and timestamp lists each hold exactly four
        /// entries, folds them into two samples. The result is appended to datapoint under the
        /// literal keys "PFO", "Power" and "Timestamp", which must already exist. The buffer lists
        /// are then emptied but their keys are kept.
        /// </summary>
        private static void HandleNewIncomingData(string DictKey, string DictValue, Dictionary<object, List<string>> datapoint)
        {
            if (newDataBuffer.ContainsKey(DictKey))
            {
                newDataBuffer[DictKey].Add(DictValue);
            }
            else
            {
                newDataBuffer.Add(DictKey, new List<string> { DictValue });
            }


            var keyPFO = newDataBuffer.Keys.FirstOrDefault(key =>
                        key is string strKey && CheckPFOKey(strKey));

            var keyPower = newDataBuffer.Keys.FirstOrDefault(key =>
                        key is string strKey && CheckPowerKey(strKey));

            var keyTimeStamp = newDataBuffer.Keys.FirstOrDefault(key =>
                        key is string strKey && CheckTimeStampKey(strKey));


            if (newDataBuffer[keyPFO].Count == 4 && newDataBuffer[keyPower].Count == 4 && newDataBuffer[keyTimeStamp].Count == 4)
            {
                var groupedResult = PerformFoldingOnNewData(newDataBuffer,keyPFO, keyPower, keyTimeStamp);
                datapoint["PFO"].AddRange(groupedResult.pfo);
                datapoint["Power"].AddRange(groupedResult.power);
                datapoint["Timestamp"].AddRange(groupedResult.timestamp);

                foreach (var key in newDataBuffer.Keys)
                {
                    newDataBuffer[key].Clear();
                }
            }

        }

        /// <summary>
        /// Picks the minimum and maximum PFO entries, locates them with IndexOf (first occurrence),
        /// and returns the two samples with their matching power and timestamp values, ordered by
        /// timestamp.
        /// </summary>
        private static (
        List<string> pfo,
        List<string> power,
        List<string> timestamp
    ) PerformFoldingOnNewData(Dictionary<object, List<string>> newDataBuffer, object pfoKey = null, object powerKey = null, object timeStampKey = null)
        {
            var pfoArray = newDataBuffer[pfoKey];
            var powerArray = newDataBuffer[powerKey];
            var timestampArray = newDataBuffer[timeStampKey];

            string minValue = pfoArray.Min();
            string maxValue = pfoArray.Max();

            int minIndex = pfoArray.IndexOf(minValue);
            int maxIndex = pfoArray.IndexOf(maxValue);

            double timestampMin = double.Parse(timestampArray[minIndex]);
            double timestampMax = double.Parse(timestampArray[maxIndex]);

            List<string> pfoValue = new List<string>();
            List<string> powerValue = new List<string>();
            List<string> timestampValue = new List<string>();

            // The earlier sample is listed first so the folded points stay in time order; equal
            // timestamps put the max sample first.
            if (timestampMin < timestampMax)
            {
                pfoValue.Add(minValue);
                powerValue.Add(powerArray[minIndex]);
                timestampValue.Add(timestampArray[minIndex]);

                pfoValue.Add(maxValue);
                powerValue.Add(powerArray[maxIndex]);
                timestampValue.Add(timestampArray[maxIndex]);
            }
            else
            {
                pfoValue.Add(maxValue);
                powerValue.Add(powerArray[maxIndex]);
                timestampValue.Add(timestampArray[maxIndex]);

                pfoValue.Add(minValue);
                powerValue.Add(powerArray[minIndex]);
                timestampValue.Add(timestampArray[minIndex]);
            }

            return (pfoValue, powerValue, timestampValue);
        }

        /// <summary>
        /// Writes one column per key, with the keys as the header row. Row i takes the ith value of
        /// each list, and shorter lists leave an empty cell; for example, lists of 3 and 5 values
        /// give 5 data rows. Any existing file is deleted first, so empty or null data leaves no
        /// file. IO exceptions are not caught here.
        /// </summary>
        public static void WritePowerDataToCSV(Dictionary<object, List<string>> pwrData, string FilterInfoPath)
        {
            if (File.Exists(FilterInfoPath))
                File.Delete(FilterInfoPath);
            if (pwrData?.Count > 0 && !string.IsNullOrEmpty(FilterInfoPath))
            {
                using (StreamWriter writer = new StreamWriter(FilterInfoPath))
                {
                    var headers = string.Join(",", pwrData.Keys.Select(key => key.ToString()));
                    writer.WriteLine(headers);

                    int maxCount = pwrData.Values.Max(values => values.Count);

                    for (int i = 0; i < maxCount; i++)
                    {
                        var newLine = string.Join(",", pwrData.Values.Select(values => values.Count > i ? values[i].ToString() : ""));
                        writer.WriteLine(newLine);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one row per impedance sample under a fixed five-column header, filling cells by
        /// reflection over the model's public properties; null values become empty cells.
        /// Exceptions are logged and not thrown.
        /// </summary>
        public static void WriteZinDataToCSV(List<ImpedanceBoundaryADCdataModel> zinData, string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);

                if (zinData?.Count > 0 && !string.IsNullOrEmpty(filePath))
                {
                    using (StreamWriter writer = new StreamWriter(filePath))
                    {
                        var headers = "Sample, VCTX raw value, VLTX raw value, VCTX [mV], VLTX [mV]";
                        writer.WriteLine(headers);

                        double datacount = zinData.Count;
                        // Cells follow the order in which GetProperties returns the properties, so
                        // the fixed header lines up only while that order matches it.
                        var properties = typeof(ImpedanceBoundaryADCdataModel).GetProperties();
                        for (int i = 0; i < datacount; i++)
                        {    
                            var newLine = string.Join(",", properties.Select(prop => prop.GetValue(zinData[i])?.ToString() ?? string.Empty));
                            writer.WriteLine(newLine);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Appends a labelled block of impedance results to the file, creating it if it is missing.
        /// Each line puts the label in the first cell and the value in the next. The UTF-8 byte
        /// order mark is written only when the file starts out empty.
        /// </summary>
        public static void AppendZinImpedanceToCSV(ImpedanceBoundary zinData, string filePath)
        {
            try
            {
                if (zinData != null && !string.IsNullOrEmpty(filePath))
                {
                    UTF8Encoding encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true, throwOnInvalidBytes: true);

                    using (StreamWriter writer = new StreamWriter(filePath, append: true, encoding))
                    {
                        writer.WriteLine();  
                        writer.WriteLine("====== Zin Impedance Analysis ======");
                        // F3 gives three decimal places, while frequency uses F0 and is rounded to
                        // a whole number.
                        writer.WriteLine($"Zin Rectangular: ,{zinData.Zcoil:F3},Zin Polar: ,Mag: {zinData.Zcoil_mag:F3} Phase: {zinData.Zcoil_ph:F3} degree");
                        writer.WriteLine($"freq: ,{zinData.freq:F0}");
                        writer.WriteLine($"Ctx: ,{zinData.Ctx:F3}");
                        writer.WriteLine($"Zctx: ,{zinData.Zctx:F3}");
                        writer.WriteLine($"Zin_mag: ,{zinData.Zin_mag:F3}");
                        writer.WriteLine($"Zin_ph: ,{zinData.Zin_ph:F3}");
                        writer.WriteLine($"Vltx_rms: ,{zinData.Vltx_rms:F3}");
                        writer.WriteLine($"Vctx_rms: ,{zinData.Vctx_rms:F3}");
                        writer.WriteLine("==================================");
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        //TPR

        public static void UpdatePowerDataToListMPPTPR<T>(string DictKey, string DictValue, Type enumType)
        {
            // Uses the same enum lookup as UpdatePowerDataToPintList but handles only
            // PowerFieldTPR25W. Values go into MplaExcelData25W, the dictionary PowerFieldTPT25W
            // also fills, and only while calibration assertions are enabled.
            try
            {
                T enumName = EnumHelper.GetEnumBasedOnAttribute<T>(DictKey, TestCaseAttributes.TEST_DESCRIPTION);

                if (Enum.IsDefined(enumType, enumName))
                {
                    switch (enumType.Name)
                    {                    
                        case "PowerFieldTPR25W":
                            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_Calibration_Assertions))
                            {
                                if (FWAppObj.FWHost.PowerDataModel.MplaExcelData25W.ContainsKey(DictKey))
                                {
                                    FWAppObj.FWHost.PowerDataModel.MplaExcelData25W[DictKey].Add(DictValue);
                                }
                                else
                                {
                                    FWAppObj.FWHost.PowerDataModel.MplaExcelData25W.Add(DictKey, new List<string> { DictValue });
                                }
                            }
                            break;                    
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

    }
}
