using AppFrameWork;
using PelvoTec;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace WelvoTra.MPP_Development
{
    /// <summary>
    /// State lives in fields shared across calls: ConstDataModel is replaced for each bit and
    /// ConstMeasData keeps the last result, so two decodes running at once on one instance would
    /// overwrite each other's data.
    /// </summary>
    public class ConstellationDataCheck
    {
        /// <summary>
        /// Created empty by the constructor. Its m_Signal buffer and m_EdgeArray feed UpdateMinMax,
        /// the VerifyChannel methods, LogsymbolInfoASK and GetNextSymbolData.
        /// </summary>
        QISignalLane qISignalLane = null;
        PlotConstellation PlotDetails=null;
        /// <summary>
        /// Result of the most recent DecodeConstellationData run, which UpdateMeasurementsDataToCSV
        /// reads. A failed run returns whatever this field held before, which is null on a new
        /// instance.
        /// </summary>
        ConstellationMeasurementData ConstMeasData = null;
        /// <summary>
        /// Scratch list of classified points for one reference bit. DecodeConstellationData
        /// replaces it before each bit, and UpdateReqDataPoints and the UpdateDk helpers append to
        /// it.
        /// </summary>
        List<ConstellationDataModel> ConstDataModel = null;
        public QISignalLane RealIData = null;
        /// <summary>
        /// Real Q counterpart of RealIData, read at each point's QIndex and aligned with its own
        /// Signal_St_time.
        /// </summary>
        public QISignalLane RealQData = null;
        /// <summary>
        /// Extremes of qISignalLane's buffer, set by UpdateMinMax and used as the high and low
        /// targets in the VerifyChannel methods.
        /// </summary>
        double MinVal = 0;
        double MaxVal = 0;
        /// <summary>
        /// Half-width of the acceptance band around MinVal or MaxVal, set to 5% of their span. With
        /// a span of 1 and a MaxVal of 1, the high band is [0.95, 1.05].
        /// </summary>
        double dTolerance = 0;
        /// <summary>
        /// Only allocates the edge lane and the point list. RealIData and RealQData stay null until
        /// ReadMPPTPTEyedata or a caller sets them.
        /// </summary>
        public ConstellationDataCheck()
        {
            qISignalLane = new QISignalLane("");
            ConstDataModel = new List<ConstellationDataModel>();
        }
        public ConstellationMeasurementData DecodeConstellationData(ref bool chartstatus, EyeSignalDataASK RefData = null, string pktInfo = "", string DestFolder="")
        {
            try
            {
                // An empty destination falls back to the host's signal folder, and the results CSV
                // is written there.
                if (string.IsNullOrEmpty(DestFolder))
                    DestFolder = FWAppObj.FWHost.DirSignalPath;

                List<double> HistoHighLaneI = new List<double>();
                List<double> HistoLowLaneI = new List<double>();
                List<double> HistoHighLaneQ = new List<double>();
                List<double> HistoLowLaneQ = new List<double>();


                // The histogram lists keep growing across all bits, while the point list is
                // rebuilt for each bit.
                for (int i = 0; i < RefData.BitList.Count; i++)
                {
                    // A fresh list for each bit matters: without it, points from earlier bits
                    // would be added to the histograms again on every later pass.
                    ConstDataModel = new List<ConstellationDataModel>();
                    UpdateReqDataPoints(RefData, RefData.BitList[i]); 
                    if (ConstDataModel.Count > 0)
                    {
                        foreach (var Data in ConstDataModel)
                        {
                            if (Data.Dk == 1)
                            {
                                // An index outside either buffer throws and abandons the whole
                                // decode, so ConstMeasData is not updated for this run.
                                HistoHighLaneI.Add(RealIData.m_Signal.DataChunkBuffer[Data.IIndex]);
                                HistoHighLaneQ.Add(RealQData.m_Signal.DataChunkBuffer[Data.QIndex]);
                            }
                            else
                            {
                                HistoLowLaneI.Add(RealIData.m_Signal.DataChunkBuffer[Data.IIndex]);
                                HistoLowLaneQ.Add(RealQData.m_Signal.DataChunkBuffer[Data.QIndex]);
                            }
                        }
                    }
                    
                }
                
                // Built even when every list is empty, for example when no bit produced points.
                // The histogram means it exposes are what the results CSV prints.
                ConstMeasData=new ConstellationMeasurementData(HistoHighLaneI, HistoLowLaneI, HistoHighLaneQ,HistoLowLaneQ);

                string strLane = pktInfo;
                // pktInfo names both the plot and the results CSV, so an empty value gives a file
                // named only by its suffix.
                PlotConstellation plotConst = new PlotConstellation(strLane);
                chartstatus = plotConst.PlotScatterPlot(ConstMeasData);
                // Runs after the plot and takes the constellation values from the freshly assigned
                // ConstMeasData field rather than from a parameter.
                UpdateMeasurementsDataToCSV(strLane, DestFolder, plotConst);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return ConstMeasData;
        }
        /// <summary>
        /// Splits one bit into 20 equal parts and classifies reference samples in two windows,
        /// parts 3 to 7 and 13 to 17, appending points to ConstDataModel. For a bit running from
        /// index 1000 to 1200, each part is 10 samples and the windows are [1030, 1070) and [1130,
        /// 1170).
        /// </summary>
        public void UpdateReqDataPoints(EyeSignalDataASK refData, QIBitList bitDetails)
        {
            try
            {
                // Null arguments skip all work and leave ConstDataModel untouched.
                if (refData != null && bitDetails != null)
                {
                    double totSample = bitDetails.StopBitIndex - bitDetails.StartBitIndex;
                    // Truncation drops the remainder. A 205-sample bit still gives parts of 10, so
                    // the second window ends at offset 170 and never reaches the bit's end.
                    int samplPart = (int)(totSample / 20);

                    if (FWAppObj.FWHost.TestcaseOrExerciser == AppRunningMode.ExerciserMode)
                    {
                        UpdateDkWithModel(bitDetails, refData, samplPart, 3, 7);
                        UpdateDkWithModel(bitDetails, refData, samplPart, 13, 17);
                    }
                    else
                    {
                        // Collects one record per window from the six-argument
                        // UpdateDkWithModelSM. A window whose helper threw adds no record.
                        List<ConstellationRealIQIndexPoints> RealIQIndically = new List<ConstellationRealIQIndexPoints>();
                        UpdateDkWithModelSM(bitDetails, refData, samplPart, 3, 7,RealIQIndically);
                        UpdateDkWithModelSM(bitDetails, refData, samplPart, 13,17,RealIQIndically);

                        // Points are produced only when both windows succeeded; if either failed,
                        // this bit contributes nothing.
                        if(RealIQIndically.Count == 2)
                        {
                            double Min = refData.QISignal.m_Signal.MinValue;
                            double Max = refData.QISignal.m_Signal.MaxValue;

                            // The threshold is the midpoint of the whole reference signal's range,
                            // and one value serves both windows. For min 0 and max 2 it is 1, so a
                            // sample of 1.3 is high and a sample of exactly 1 is low.
                            double OnebitDelta = Min + (Max - Min) / 2;
                            foreach(var RefPoints in RealIQIndically)
                            {
                                int Ikval = RefPoints.IstartIndex;
                                int Qkval = RefPoints.QstartIndex;
                                for(int k = RefPoints.RefStartPoint; k < RefPoints.RefStopPoint; k++)
                                {
                                    ConstellationDataModel myData = null;
                                    if (refData.QISignal.m_Signal.DataChunkBuffer[k] > OnebitDelta)
                                        myData = new ConstellationDataModel(Ikval, Qkval, 1);
                                    else
                                        myData = new ConstellationDataModel(Ikval, Qkval, -1);

                                    Ikval++;
                                    Qkval++;
                                    ConstDataModel.Add(myData);
                                }
                            }

                        }
                    }
                }
                    
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        private void UpdateDkWithModel(QIBitList bitDetails, EyeSignalDataASK refData,int totalSampl,double stPoint, double endPoint)
        {
            try
            {
                // A bit shorter than 20 samples gives totalSampl 0, so both bounds equal
                // StartBitIndex, the window is empty and no points are added.
                int singleBitk = (int)(stPoint*totalSampl);
                singleBitk += (int)bitDetails.StartBitIndex;
                int singleBitk1 = (int)(endPoint*totalSampl);
                singleBitk1 += (int)bitDetails.StartBitIndex;

                // The whole buffer is copied to a list so GetRange can cut out the window. A
                // window running past the buffer throws here, before any point is added.
                List<double> refDataOne =  refData.QISignal.m_Signal.DataChunkBuffer.ToList();
                refDataOne = refDataOne.GetRange(singleBitk, singleBitk1 - singleBitk);

                for (int k = singleBitk; k < singleBitk1; k++)
                {
                    ConstellationDataModel myData = null;
                    if (refData.QISignal.m_Signal.DataChunkBuffer[k] > refDataOne.Average())
                        myData = new ConstellationDataModel(k, k, 1);
                    else
                        myData = new ConstellationDataModel(k, k, -1);
                    ConstDataModel.Add(myData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }
        private void UpdateDkWithModelSM(QIBitList bitDetails, EyeSignalDataASK refData, int totalSampl, double stPoint, double endPoint)
        {
            try
            {
                int singleBitk = (int)(stPoint * totalSampl);
                singleBitk += (int)bitDetails.StartBitIndex;
                double StBitTime = bitDetails.bitInfo.bitStartTime + (singleBitk * BitInformation.SampleRate_sec);
                
                int singleBitk1 = (int)(endPoint * totalSampl);
                singleBitk1 += (int)bitDetails.StartBitIndex;

                List<double> refDataOne = refData.QISignal.m_Signal.DataChunkBuffer.ToList();
                refDataOne = refDataOne.GetRange(singleBitk, singleBitk1 - singleBitk);


                int indicAlRealI = (int)Math.Round((StBitTime - RealIData.m_Signal.Signal_St_time) / BitInformation.SampleRate_sec);
                int indicAlRealQ = (int)Math.Round((StBitTime - RealQData.m_Signal.Signal_St_time) / BitInformation.SampleRate_sec);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"StPoint:{singleBitk}, SpPoint:{singleBitk1}, stTime:{StBitTime}, RealIst:{indicAlRealI}, RealQst:{indicAlRealQ}" +
                    $", Ref Sample Avvg: {refDataOne.Average()}, Ref Yth Value: {refData.HorizontalEyeMeas.Yth}");

                for (int k = singleBitk; k < singleBitk1; k++)
                {
                    ConstellationDataModel myData = null;
                    // Only a sample strictly greater than Yth counts as high; a sample equal to
                    // Yth is low.
                    if (refData.QISignal.m_Signal.DataChunkBuffer[k] > refData.HorizontalEyeMeas.Yth)
                        myData = new ConstellationDataModel(indicAlRealI, indicAlRealQ, 1);
                    else
                        myData = new ConstellationDataModel(indicAlRealI, indicAlRealQ, -1);
                    indicAlRealI++;
                    indicAlRealQ++;
                    ConstDataModel.Add(myData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }
        private void UpdateDkWithModelSM(QIBitList bitDetails, EyeSignalDataASK refData, int totalSampl, double stPoint, double endPoint,List<ConstellationRealIQIndexPoints> reqdata)
        {
            try
            {
                int singleBitk = (int)(stPoint * totalSampl);
                singleBitk += (int)bitDetails.StartBitIndex;
                double StBitTime = bitDetails.bitInfo.bitStartTime + (singleBitk * BitInformation.SampleRate_sec);

                int singleBitk1 = (int)(endPoint * totalSampl);
                singleBitk1 += (int)bitDetails.StartBitIndex;

                List<double> refDataOne = refData.QISignal.m_Signal.DataChunkBuffer.ToList();
                refDataOne = refDataOne.GetRange(singleBitk, singleBitk1 - singleBitk);


                // Needs RealIData and RealQData loaded; if either is null this line throws and the
                // window is dropped.
                int indicAlRealI = (int)Math.Round((StBitTime - RealIData.m_Signal.Signal_St_time) / BitInformation.SampleRate_sec);
                int indicAlRealQ = (int)Math.Round((StBitTime - RealQData.m_Signal.Signal_St_time) / BitInformation.SampleRate_sec);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"StPoint:{singleBitk}, SpPoint:{singleBitk1}, stTime:{StBitTime}, RealIst:{indicAlRealI}, RealQst:{indicAlRealQ}" +
                    $", Ref Sample Avvg: {refDataOne.Average()}, Ref Yth Value: {refData.HorizontalEyeMeas.Yth}");

                reqdata.Add(new ConstellationRealIQIndexPoints(singleBitk,singleBitk1,indicAlRealI,indicAlRealQ,refDataOne.Average()));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }

        /// <summary>
        /// Writes a results CSV of label,value rows to destfolder, but only when the SaveCSVLogData
        /// property is true. It adds an eye section when eyeplotSignalData is given and a
        /// constellation section when ConstMeasData is set. DecodeConstellationData passes no eye
        /// data, so its files hold only constellation rows. The StreamWriter replaces any existing
        /// file of the same name.
        /// </summary>
        private void UpdateMeasurementsDataToCSV(string strFilename,string destfolder, PlotConstellation PlotDetails, EyeSignalDataASK eyeplotSignalData = null)
        {
            try
            {
                bool bvalue = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.SaveCSVLogData);
                if (bvalue)
                {                    
                    string strGridFilePath = Path.Combine(destfolder, $"{strFilename}_Results_Const_EYE.csv");
                    // StaticHelpers.VerifyFileLength checks the path against 260. If it returns
                    // false, nothing is written and nothing is logged.
                    if (StaticHelpers.VerifyFileLength(strGridFilePath, 260))
                    {
                        using (StreamWriter s = new StreamWriter(strGridFilePath))
                        {
                            if (eyeplotSignalData != null)
                            {
                                s.WriteLine("Vertical Measurements");
                                // The format ##0.#### gives at least one integer digit and at most
                                // four decimals, so 0.123456 prints as 0.1235 and 12 prints as 12.
                                s.WriteLine("Amplitude High:," + eyeplotSignalData.VerticalEyeMeas.Amplitudehigh.ToString("##0.####"));
                                s.WriteLine("Amplitude Low:," + eyeplotSignalData.VerticalEyeMeas.AmplitudeLow.ToString("##0.####"));
                                s.WriteLine("Eye Amplitude:," + eyeplotSignalData.VerticalEyeMeas.EyeAmplitude.ToString("##0.####"));
                                s.WriteLine("Eye Hight:," + eyeplotSignalData.VerticalEyeMeas.EyeHeight.ToString("##0.####"));
                                s.WriteLine("SNR:," + eyeplotSignalData.VerticalEyeMeas.SNR.ToString("##0.####"));

                                s.WriteLine("Horizontal Measurements");
                                s.WriteLine("Horizontal Left:," + eyeplotSignalData.HorizontalEyeMeas.HorizontalLeft.ToString("##0.####"));
                                s.WriteLine("Horizontal Mid:," + eyeplotSignalData.HorizontalEyeMeas.HorizontalMid.ToString("##0.####"));
                                s.WriteLine("Horizontal Right:," + eyeplotSignalData.HorizontalEyeMeas.HorizontalRight.ToString("##0.####"));
                                s.WriteLine("HalfBitPeriod:," + eyeplotSignalData.HorizontalEyeMeas.HorizontalMid.ToString("##0.####"));
                                s.WriteLine("Eye Width:," + (4000 * eyeplotSignalData.HorizontalEyeMeas.HalfEyeWidth).ToString("##0.####"));
                                s.WriteLine("Fclk:," + eyeplotSignalData.HorizontalEyeMeas.Fclk.ToString("##0.####"));
                            }

                            if (ConstMeasData != null)
                            {
                                s.WriteLine("Constellation Measurements");
                                s.WriteLine("RealIHigh:," + (ConstMeasData.HistoHighIMean).ToString("##0.####"));
                                s.WriteLine("RealILow:," + (ConstMeasData.HistoLowIMean).ToString("##0.####"));
                                s.WriteLine("RealQHigh:," + (ConstMeasData.HistoHighQMean).ToString("##0.####"));
                                s.WriteLine("RealQLow:," + (ConstMeasData.HistoLowQMean).ToString("##0.####"));
                                // Each delta is the high mean minus the low mean; means of 0.82
                                // and 0.31 give 0.51.
                                s.WriteLine("Delta I:," + (ConstMeasData.HistoHighIMean - ConstMeasData.HistoLowIMean).ToString("##0.####"));
                                s.WriteLine("Delta Q:," + (ConstMeasData.HistoHighQMean - ConstMeasData.HistoLowQMean).ToString("##0.####"));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Returns QChData's value at each key of DataWithInd, in the dictionary's enumeration
        /// order, and ignores the dictionary's values. Keys at or beyond QChData's count yield 0,
        /// so three items with keys 1 and 5 give [QChData[1], 0]. A negative key throws, and the
        /// list built so far is returned.
        /// </summary>
        private List<double> AssignQ_Hi_Low(List<double> QChData, Dictionary<int, double> DataWithInd)
        {
            List<double> QMeanVal = new List<double>();
            try
            {
                foreach (var item in DataWithInd)
                {
                    if (QChData.Count > item.Key)
                    {
                        QMeanVal.Add(QChData[item.Key]);

                    }
                    else
                    {
                        QMeanVal.Add(0);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return QMeanVal;
        }

        public void ReadMPPTPTEyedata(string folderpath)
        {
            try
            {
                string[] matchedFiles = GetMatchingFiles(folderpath);
                // Any extra CSV in the folder makes this count fail even when all four captures
                // are present; subfolders are not searched.
                if (matchedFiles == null || matchedFiles.Length != 4) // Ensure exactly four capture files exist
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Not all required files are present.");
                    return;
                }

                // Extract relevant files
                string fileI = matchedFiles.First(file => file.Contains("I_MPP_"));
                // First throws when no file name contains the tag, which sends control to the
                // catch. When several names contain it, the first one returned by GetFiles is
                // used.
                string fileQ = matchedFiles.First(file => file.Contains("Q_MPP_"));
                string fileM = matchedFiles.First(file => file.Contains("M_MPP_"));
                string fileP = matchedFiles.First(file => file.Contains("P_MPP_"));

                // Validate files
                if (string.IsNullOrEmpty(fileI) && string.IsNullOrEmpty(fileQ) && string.IsNullOrEmpty(fileM) && string.IsNullOrEmpty(fileP))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Not all required files are present.");
                    return;
                }
                // Both captures are decoded so their eye amplitude and SNR can be compared; only
                // the chosen one becomes the constellation reference.
                EyeDataCheck m_eye_data = new EyeDataCheck();
                MeasurementChannels selectedRef = MeasurementChannels.UNKNOWN;
                // Decode Magnitude and Phase with EyeDataCheck
                EyeSignalDataASK MsgData = m_eye_data.DecodeEyeData(fileM);
                EyeSignalDataASK PhaseData = m_eye_data.DecodeEyeData(fileP);

                // Validate decoding
                if (MsgData == null || PhaseData == null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Failed to decode magnitude or phase data.");
                    return;
                }
                // A false return means both captures failed their amplitude tests. The channel
                // check also rejects any other value selectedRef might hold.
                if(!UpdateSelectedRef(MsgData, PhaseData, ref selectedRef) || (selectedRef != MeasurementChannels.GenAnalysisOut 
                    && selectedRef != MeasurementChannels.PhaseAnalysisOut))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Selected reference is neither Magnitude nor Phase.");
                    return;
                }

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Selected Reference: {selectedRef}");

                // GenAnalysisOut selects the magnitude file and PhaseAnalysisOut the phase file,
                // matching how UpdateSelectedRef sets them.
                string selectedTag = (selectedRef == MeasurementChannels.GenAnalysisOut) ? fileM : fileP;     

                string fileName = Path.GetFileNameWithoutExtension(selectedTag);
                // Outputs go into a subfolder beside the captures, named after the reference file,
                // so caps/M_MPP_1.csv gives caps/M_MPP_1. CreateDirectory does nothing if the
                // folder already exists.
                string destFolder = Path.Combine($"{Path.GetDirectoryName(selectedTag)}", fileName);
                Directory.CreateDirectory(destFolder);



                // Read I and Q data files separately
                RealIData = ReadSignalData(fileI);
                // Both lanes must be loaded before DecodeConstellationData, which reads their
                // buffers for every point.
                RealQData = ReadSignalData(fileQ);


                bool chartStatus = false;
                // Proceed with further processing
                DecodeConstellationData(ref chartStatus, selectedRef == MeasurementChannels.GenAnalysisOut ? MsgData : PhaseData, fileName, destFolder);

                // Copy relevant files to the destination folder
                CopyFilesToDestination(destFolder, selectedTag, fileI, fileQ);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Lists the top-level .csv files in folderpath, or in the app's SampleFiles/ASKEyeCaptures
        /// folder when folderpath is null or empty. A missing folder throws and is logged, and the
        /// method returns null, which the caller reports as missing files.
        /// </summary>
        private string[] GetMatchingFiles(string folderpath)
        {
            string[] matchedFiles = null;
            try
            {
                if (string.IsNullOrEmpty(folderpath))
                {
                    matchedFiles = Directory.GetFiles(Path.Combine(FWAppObj.FWHost.AppDataFolder, "SampleFiles", "ASKEyeCaptures"), "*.csv");
                }
                else
                {
                    matchedFiles = Directory.GetFiles(folderpath, "*.csv");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return matchedFiles;
        }
        /// <summary>
        /// Reads one capture into a new lane. If the read fails, the error is logged and the lane
        /// object is still returned.
        /// </summary>
        private QISignalLane ReadSignalData(string filePath)
        {
            QISignalLane data = new QISignalLane("");
            try
            {
                data.ReadSignal(filePath, -1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return data;
        }
        private void CopyFilesToDestination(string destFolder, string selectedFilePath, string RealI, string RealQ)
        {
            try{
                string fileName = Path.GetFileNameWithoutExtension(selectedFilePath);

                // Copy the generated constellation eye diagram image from the signal folder to the destination folder
                string ConstEyeDiagram = Path.Combine(FWAppObj.FWHost.DirSignalPath, fileName + "_Constellation_EYE.jpg");
                if (File.Exists(ConstEyeDiagram)) File.Copy(ConstEyeDiagram, Path.Combine(destFolder, Path.GetFileName(ConstEyeDiagram)));
                
                
                // Copy the original I and Q files to the destination folder
                if (File.Exists(RealI)) File.Copy(RealI, $"{destFolder}\\{Path.GetFileNameWithoutExtension(RealI)}_RawData.csv", true);
                if (File.Exists(RealQ)) File.Copy(RealQ, $"{destFolder}\\{Path.GetFileNameWithoutExtension(RealQ)}_RawData.csv", true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Chooses the reference from three tests: magnitude eye amplitude times 1000 (logged as
        /// mV) is at least 300, phase eye amplitude is at least 3, and magnitude SNR is at least
        /// phase SNR. If phase passes and magnitude SNR is lower, phase is chosen. If magnitude
        /// passes and phase fails, or phase passes with magnitude SNR not lower, magnitude is
        /// chosen. If both fail, the method returns false and leaves selectedRef unchanged.
        /// </summary>
        public bool UpdateSelectedRef(EyeSignalDataASK msgdata,EyeSignalDataASK phasedata,ref MeasurementChannels selectedRef )
        {
            bool bstatus = false;
            try
            {
                
                double MsgMSnrVal  = msgdata.VerticalEyeMeas.EyeAmplitude * 1000;
                double PMsgMSnrVal = phasedata.VerticalEyeMeas.EyeAmplitude;
                double EyeSnrMagval = msgdata.VerticalEyeMeas.SNR;
                double EyeSnrPhaseVal = phasedata.VerticalEyeMeas.SNR;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Magnitude Depth: {MsgMSnrVal}mV \n Magnitude SNR: {EyeSnrMagval} \n" +
                    $"Phase Depth: {PMsgMSnrVal} \n Phase SNR: {EyeSnrPhaseVal}");

                bool MsgDepth300mv = false;
                bool PhaseDepth3dB = false;
                bool MsgSnrVal = false;
                
                if(MsgMSnrVal >= 300)
                    MsgDepth300mv = true;
                if(PMsgMSnrVal >= 3)
                    PhaseDepth3dB = true;
                // A tie in SNR counts in favour of magnitude.
                if(EyeSnrMagval >= EyeSnrPhaseVal)
                    MsgSnrVal = true;

                // Example: a magnitude amplitude of 0.25 becomes 250 and fails; a phase amplitude
                // of 4 passes; magnitude SNR 10 against phase SNR 12 fails the SNR test. Phase is
                // therefore chosen.
                if((MsgDepth300mv && PhaseDepth3dB && MsgSnrVal) ||
                    (MsgDepth300mv && !PhaseDepth3dB) ||
                    (!MsgDepth300mv && PhaseDepth3dB && MsgSnrVal))
                {
                    selectedRef = MeasurementChannels.GenAnalysisOut;
                    bstatus = true;
                }
                else if((MsgDepth300mv && PhaseDepth3dB && !MsgSnrVal) || (!MsgDepth300mv && PhaseDepth3dB && !MsgSnrVal))
                {
                    selectedRef = MeasurementChannels.PhaseAnalysisOut;
                    bstatus =  true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return bstatus;
        }
        /// <summary>
        /// Sets MinVal, MaxVal and dTolerance from the whole qISignalLane buffer; for min 0.1 and
        /// max 1.1 the tolerance is 0.05. It must run before the VerifyChannel methods. An empty
        /// buffer makes Min throw, and all three fields keep their previous values.
        /// </summary>
        public void UpdateMinMax()
        {
            try
            {
                MinVal = qISignalLane.m_Signal.DataChunkBuffer.Min();
                MaxVal = qISignalLane.m_Signal.DataChunkBuffer.Max();
                dTolerance = (0.05) * (MaxVal - MinVal);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        private void UpdateMeanToCSV(string pktInfo, SymbolInfoASK symbolInfoASK, SymbolInfoASK symbolInfoASKQData)
        {
            try
            {
                string strFileName = pktInfo + "_MeanData_EYE.csv";
                if (symbolInfoASK.aSKIndices.Count == symbolInfoASKQData.aSKIndices.Count)
                {
                    using (StreamWriter s = new StreamWriter(FWAppObj.FWHost.DirSignalPath + strFileName))
                    {
                        s.WriteLine("RealI, RealQ");
                        for (int i = 0; i < symbolInfoASK.aSKIndices.Count; i++)
                        {
                            s.WriteLine(symbolInfoASK.aSKIndices[i].Mean.ToString() + "," + symbolInfoASKQData.aSKIndices[i].Mean.ToString() + ",");
                        }
                        s.Close();
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{pktInfo.ToString()}" + "RealI and RealQ Count Are not Equal");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        private void VerifyQChannelData(List<double> chData, string pktInfo, SymbolInfoASK symbolInfoASK, SymbolInfoASK symbolInfoASKQData)
        {
            try
            {
                for (int i = 0; i < symbolInfoASK.aSKIndices.Count; i++)
                {
                    ASKIndex askIndex = symbolInfoASK.aSKIndices[i];
                    double CurrMean = 0;
                    int sampleCnt = 0;
                    StringBuilder arrayStr = new StringBuilder();
                    for (int j = askIndex.StartIndex; j < askIndex.StopIndex; j++)
                    {
                        // A range running past the end of chData throws, which skips all later
                        // ranges and the log.
                        double val = chData[j];
                        CurrMean = CurrMean + val;
                        sampleCnt += 1;
                        arrayStr.Append(j.ToString() + " ");
                    }
                    UpdateDataTOModels(symbolInfoASKQData, askIndex.StartIndex, askIndex.StopIndex, CurrMean, sampleCnt, arrayStr.ToString());
                }
                LogsymbolInfoASK(pktInfo, symbolInfoASKQData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Walks consecutive edge pairs in qISignalLane. A rise followed by a fall is a high
        /// segment, averaged over samples within dTolerance of MaxVal; every other pair is a low
        /// segment, averaged near MinVal. With MaxVal 1.0 and dTolerance 0.05, a high sample of
        /// 0.97 counts and 0.9 does not. UpdateMinMax must run first.
        /// </summary>
        private void VerifyChannelIData(List<double> chData, string pktInfo, SymbolInfoASK symbolInfoASK)
        {
            try
            {
                for (int strArr = 0; strArr < qISignalLane.m_EdgeArray.Count - 1; strArr++)
                {
                    EdgeData edges = qISignalLane.m_EdgeArray[strArr];
                    EdgeData nextEdge = qISignalLane.m_EdgeArray[strArr + 1];
                    bool highPair = false;
                    if (edges.Type == EdgeType.RISE && nextEdge.Type == EdgeType.FALL)
                    {
                        highPair = true;
                    }
                    double CurrMean = 0;
                    int sampleCnt = 0;
                    StringBuilder arrayStr = new StringBuilder();
                    // Edge positions are truncated to int, and each segment runs from one edge up
                    // to but not including the next, so the last edge starts no segment.
                    for (int i = (int)edges.EdgeValue; i < (int)nextEdge.EdgeValue; i++)
                    {
                        double val = chData[i];
                        if (highPair)
                        {
                            if (val >= MaxVal - dTolerance && val <= MaxVal + dTolerance)
                            {
                                CurrMean = CurrMean + val;
                                sampleCnt += 1;
                                arrayStr.Append(i.ToString() + " ");
                            }
                        }
                        else
                        {
                            if (val >= MinVal - dTolerance && val <= MinVal + dTolerance)
                            {
                                CurrMean = CurrMean + val;
                                sampleCnt += 1;
                                arrayStr.Append(i.ToString() + " ");
                            }
                        }
                    }
                    UpdateDataTOModels(symbolInfoASK, (int)edges.EdgeValue, (int)nextEdge.EdgeValue, CurrMean, sampleCnt, arrayStr.ToString());
                }
                LogsymbolInfoASK(pktInfo, symbolInfoASK);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex)); }
        }
        /// <summary>
        /// Uses only rise-to-fall pairs and keeps every sample at or below MaxVal plus dTolerance.
        /// There is no lower bound, so low samples inside a high segment pull its mean down. Other
        /// pairs produce no entry at all.
        /// </summary>
        private void VerifyChannelQData(List<double> chData, string pktInfo, SymbolInfoASK symbolInfoASK)
        {
            try
            {
                for (int strArr = 0; strArr < qISignalLane.m_EdgeArray.Count - 1; strArr++)
                {
                    EdgeData edges = qISignalLane.m_EdgeArray[strArr];
                    EdgeData nextEdge = qISignalLane.m_EdgeArray[strArr + 1];
                    StringBuilder arrayStr = new StringBuilder();
                    if (edges.Type == EdgeType.RISE && nextEdge.Type == EdgeType.FALL)
                    {
                        double CurrMean = 0;
                        int sampleCnt = 0;

                        for (int i = (int)edges.EdgeValue; i < (int)nextEdge.EdgeValue; i++)
                        {
                            double val = chData[i];
                            if (val <= MaxVal + dTolerance)
                            {

                                CurrMean = CurrMean + val;
                                sampleCnt += 1;
                                arrayStr.Append(i.ToString() + " ");
                            }

                        }
                        UpdateDataTOModels(symbolInfoASK, (int)edges.EdgeValue, (int)nextEdge.EdgeValue, CurrMean, sampleCnt, arrayStr.ToString());
                    }
                }
                LogsymbolInfoASK(pktInfo, symbolInfoASK);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Adds a segment's mean to symbolInfoASK only when both the sum and the count are
        /// non-zero; a sum of 2.4 over 3 samples gives 0.8.
        /// </summary>
        private static void UpdateDataTOModels(SymbolInfoASK symbolInfoASK, int firstEdge, int secondEdge, double CurrMean, int SampleCount, string LogData)
        {
            try
            {              
                ASKIndex askIndex = new ASKIndex(firstEdge, secondEdge, SampleCount, LogData);
                // A segment whose samples add up to exactly zero is logged and dropped just like
                // an empty one.
                if (CurrMean == 0 || SampleCount == 0)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Real I => Between the {firstEdge} and {secondEdge} Edges there are no samples with Tolerance of 5%");
                }
                else
                {
                    double Mean = CurrMean / SampleCount;
                    askIndex.UpdateMean(Mean);
                    symbolInfoASK.UpdateIndexInfo(askIndex);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Writes every symbol entry to DirSignalPath + pktInfo + _MeanMinMax_EYE.csv and replaces
        /// any earlier file for the same pktInfo, so a later Verify call with that pktInfo
        /// overwrites an earlier call's log. Only the first row carries MinVal, MaxVal and the
        /// buffer length. ActualSampleCnt is StopIndex minus StartIndex and exceeds SampleCount
        /// when the tolerance filter dropped samples.
        /// </summary>
        private void LogsymbolInfoASK(string pktInfo, SymbolInfoASK symbolInfoASK)
        {
            try
            {
                string strFileName = pktInfo + "_MeanMinMax_EYE.csv";
                using (StreamWriter s = new StreamWriter(FWAppObj.FWHost.DirSignalPath + strFileName))
                {
                    s.WriteLine("StartIndex, StopIndex, Mean, SampleCount, ActualSampleCnt, CapturedIndex, MinVal, MaxVal, DataBufferCnt");
                    // An empty entry list throws here after the header is written, so the file
                    // contains only the header. The CapturedIndex column holds the space-separated
                    // sample indices, so rows can be long.
                    s.WriteLine(symbolInfoASK.aSKIndices[0].StartIndex.ToString() + "," +
                                    symbolInfoASK.aSKIndices[0].StopIndex.ToString() + "," +
                                    symbolInfoASK.aSKIndices[0].Mean.ToString() + "," +
                                    symbolInfoASK.aSKIndices[0].SampleCount.ToString() + "," +
                                    (symbolInfoASK.aSKIndices[0].StopIndex - symbolInfoASK.aSKIndices[0].StartIndex).ToString() + "," +
                                    symbolInfoASK.aSKIndices[0].LogData + "," +
                                    MinVal.ToString() + "," +
                                    MaxVal.ToString() + "," +
                                    qISignalLane.m_Signal.DataChunkBuffer.Count().ToString() + ",");
                    for (int i = 1; i < symbolInfoASK.aSKIndices.Count; i++)
                    {
                        s.WriteLine(symbolInfoASK.aSKIndices[i].StartIndex.ToString() + "," +
                                        symbolInfoASK.aSKIndices[i].StopIndex.ToString() + "," +
                                        symbolInfoASK.aSKIndices[i].Mean.ToString() + "," +
                                        symbolInfoASK.aSKIndices[i].SampleCount.ToString() + "," +
                                        (symbolInfoASK.aSKIndices[i].StopIndex - symbolInfoASK.aSKIndices[i].StartIndex).ToString() + "," +
                                         symbolInfoASK.aSKIndices[i].LogData + ",");
                    }
                    s.Close();
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex)); }
        }

        /// <summary>
        /// Position in qISignalLane.m_EdgeArray; GetNextSymbolData advances it three edges at a
        /// time, and it carries over between calls.
        /// </summary>
        private int CurrentEdgeIndex = 0;
        /// <summary>
        /// Reads the three edges starting at CurrentEdgeIndex and moves the cursor past them. The
        /// returned SymbolInfoASK is a new instance straight from its constructor.
        /// </summary>
        public SymbolInfoASK GetNextSymbolData()
        {
            SymbolInfoASK symbolInfoASK = new SymbolInfoASK();

            try
            {
                int num_gb_edges = 3;

                EdgeData interEdge = null;

                // If fewer than three edges remain, the indexing throws before the cursor moves.
                // The error is logged, and later calls stay at the same position.
                for (int i = CurrentEdgeIndex; i < CurrentEdgeIndex + num_gb_edges; i++)
                {
                    interEdge = qISignalLane.m_EdgeArray[i];
                }

                CurrentEdgeIndex += num_gb_edges;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return symbolInfoASK;
        }
    }
}
