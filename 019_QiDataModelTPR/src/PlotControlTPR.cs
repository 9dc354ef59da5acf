/*
 * Serves plot and packet data to the user interface for the TPR module and controls which waveform
 * source is loaded. Most queries go to the shared ModuleHelperTPR.m_controllerHelper and its
 * m_c3EngineTPR engine. WaveformFilePut sets host-wide flags (isTekScopeFile, isADCTextFile) and
 * the Tek start and stop times, and GetChannelList, GetWaveformStartTime and GetWaveformStopTime
 * read those flags to choose between the loaded file and the engine's capture. Other helpers
 * filter the real-time packet store, link authentication packets to their successors, save traces
 * and packet logs into the saved-trace folder, filter a series by histogram, and write rising-edge
 * timings to a CSV file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using AppFrameWork.PacketStreaming.PowerData;
using QiDataResultsModel;
using PelvoTec.DataPoints;
using QiDataResultsModel.Models;
using static QiDataResultsModel.Models.SignalMask;

namespace QiDataModelTPR
{
    /// <summary>
    /// Holds no fields of its own, so every call reads or changes shared static state in
    /// ModuleHelperTPR, CommonHelper and FWAppObj.FWHost, and results depend on what was loaded or
    /// captured before.
    /// </summary>
    public class PlotControlTPR : iUIPlotController
    {
        public Dictionary<int, ShortDisplayPoint> GetAllChannelData(double startTime, double stopTime, Int32 numberOfSamples)
        {
            return ModuleHelperTPR.m_controllerHelper.GetAllChannelData(startTime, stopTime, numberOfSamples);
        }

        public List<CClinePacket> GetCCLinePackets(double stopTime, int lastPacketIndex)
        {
            // Passes 0 and false as the helper's third and fourth arguments, so this form is
            // driven only by stopTime and lastPacketIndex.
            return ModuleHelperTPR.m_controllerHelper.GetCCLinePackets(stopTime, lastPacketIndex, 0, false);
        }

        public List<AssersionMsg> GetAssersionPacketDetails_Calib(int lastPacketIndex, double setEloadValue = 50, bool isCircuitLoss = false)
        {
            // The constant 0 is passed between lastPacketIndex and the e-load value. The defaults
            // of 50 and false apply when the caller leaves them out.
            return ModuleHelperTPR.m_controllerHelper.GetAssersionPacketDetails_Calib(lastPacketIndex, 0, setEloadValue, isCircuitLoss);
        }

        public List<AssersionMsg> GetC3EPPBPPAssersionPacketDetails_Calib(int lastPacketIndex, double setEloadValue = 50, int rPPCalib_Ver = 0)
        {
            return ModuleHelperTPR.m_controllerHelper.GetC3EPPBPPAssersionPacketDetails_Calib(lastPacketIndex, 0, setEloadValue, rPPCalib_Ver);
        }
        public V2_RPPCalibDataModel GetC3TPRRPPAssersionPacketDetails_Calib_V2(int lastPacketIndex, double targetVrect, double tolerance, int pacCount)
        {
            // Unlike the two calibration queries above, this returns one V2_RPPCalibDataModel
            // rather than a list, and forwards targetVrect, tolerance and pacCount unchanged.
            return ModuleHelperTPR.m_controllerHelper.GetC3TPRRPPAssersionPacketDetails_Calib_V2(lastPacketIndex, 0, targetVrect, tolerance, pacCount);
        }
        public List<CClinePacket> GetCCLinePreviousPackets(int StartIndex, int StopIndex)
        {
            // Uses the same helper as GetCCLinePackets, but with a stop time of 0 and an explicit
            // StartIndex and StopIndex range.
            return ModuleHelperTPR.m_controllerHelper.GetCCLinePackets(0, StartIndex, StopIndex, false);
        }

        public List<CoordinatePoints> GetSignalMaskData()
        {
            // Created before the try so that a failure in building the mask still returns an empty
            // list and not null.
            List<CoordinatePoints> maskingObj = new List<CoordinatePoints>();
            try
            {
                SignalMask signalMask = new SignalMask();
                maskingObj = signalMask.UpdateVoltageMask();
                return maskingObj;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetSignalMaskData() -->> " +  ex);
                return maskingObj;
            }
        }

        public List<int> GetChannelList()
        {
            // A Tek scope or ADC text file reports the single channel 19. Any other source asks
            // the engine for its signal channel numbers.
            if (FWAppObj.FWHost.isTekScopeFile || FWAppObj.FWHost.isADCTextFile)
                return new List<int>() { 19 };
            else
                return ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.GetSignalChannelNumbers();
        }

        public List<int> GetEnabledChannels()
        {
            List<int> lstEnabledChannel = new List<int>();
            // Each MeasurementChannels value in the plot's signal list becomes its underlying
            // integer, in list order.
            List<MeasurementChannels> sigChList = CommonHelper.GRLplot.GetSignalList;
            for (int i = 0; i < sigChList.Count; i++)
            {
                lstEnabledChannel.Add((int)sigChList[i]);
            }
            return lstEnabledChannel;
        }

        public HostState GetFileReadStatus()
        {
            HostState fileStatus = HostState.InProgress;
            if (CommonHelper.GRLplot != null)
            {
                // Creates the sniffer's data store on first use so the load-state reads below have
                // an object to read.
                if (CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle == null)
                    CommonHelper.GRLplot.m_objSniffer.Initialize();
                // Ready (loaded, the data store's Idle) as soon as either packets or signal have finished
                // loading; Busy if either is still loading; otherwise Ready. With no plot at all the
                // status is Ready.
                if (CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate == HostState.READY || CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate == HostState.READY)
                {
                    // The READY test comes first, so packets BUSY with signal READY still gives
                    // READY. Only when neither is READY does a BUSY in either one give BUSY.
                    fileStatus = HostState.READY;
                }
                else if (CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate == HostState.BUSY || CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate == HostState.BUSY)
                    fileStatus = HostState.BUSY;
                else
                    fileStatus = HostState.READY;
            }
            else
                fileStatus = HostState.READY;
            return fileStatus;
        }

        public string GetSaveTraceFile(string extension)
        {
            if (!Directory.Exists(FWAppObj.FWHost.SavedTracePath))
                Directory.CreateDirectory(FWAppObj.FWHost.SavedTracePath);
            else
            {
                DirectoryInfo directory = new DirectoryInfo(FWAppObj.FWHost.SavedTracePath);
                // Removes every earlier trace, CSV or archive file from the folder, so after a
                // save it holds only the new capture. Matching uses Contains on the extension, so
                // ".csvx" would also be removed.
                foreach (FileInfo fileInfo in directory.GetFiles())
                {
                    if(fileInfo.Extension.Contains(".grltrace") || fileInfo.Extension.Contains(".csv") || fileInfo.Extension.Contains(".rar") )
                        fileInfo.Delete();
                }
            }
            // The name is a fixed prefix plus a 14-digit local timestamp, so two saves in the same
            // second produce the same name.
            string filename = "BRIVATRA_Signal_File_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            string currentSignalFile = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";
            string fileToSave = FWAppObj.FWHost.SavedTracePath + "\\" + filename;
            
            // The engine gets the folder and the bare name separately. The returned path has no
            // extension, and the engine adds whatever it writes.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.SaveCaptureFile(FWAppObj.FWHost.SavedTracePath, filename, currentSignalFile);
            return fileToSave;
        }

        public string GetPacketlogFile()
        {
            if (!Directory.Exists(FWAppObj.FWHost.SavedTracePath))
                Directory.CreateDirectory(FWAppObj.FWHost.SavedTracePath);
            else
            {
                DirectoryInfo directory = new DirectoryInfo(FWAppObj.FWHost.SavedTracePath);
                foreach (FileInfo fileInfo in directory.GetFiles())
                {
                    // Clears old .log files first, so the File.Copy below, which fails if the
                    // target exists, normally finds no file with that name.
                    if (fileInfo.Extension.Contains(".log"))
                        fileInfo.Delete();
                }
            }
            string filename = "BRIVATRA_Signal_File_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            string currentPacketLogFile = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\packetData.log";
            // File.Copy throws if packetData.log is missing. The exception is not caught here and
            // reaches the caller.
            File.Copy(currentPacketLogFile, FWAppObj.FWHost.SavedTracePath + "\\" + filename +  ".log");
            // Returns only the bare timestamped name, without folder or ".log", unlike
            // GetSaveTraceFile, which returns the full path.
            return filename;
        }

        public double GetWaveformStartTime()
        {
            // Tek files use the start time kept on the helper, which WaveformFilePut resets to 0.
            // ADC files always start at 0, and live or native captures ask the engine.
            if (FWAppObj.FWHost.isTekScopeFile)
                return ModuleHelperTPR.m_controllerHelper.TekStartTime;                
            else if (FWAppObj.FWHost.isADCTextFile)
                return 0;
            else
                return ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.GetSignalStartTime();
        }

        public double GetWaveformStopTime()
        {
            if (FWAppObj.FWHost.isTekScopeFile)                
                return ModuleHelperTPR.m_controllerHelper.TekStopTime;                
            else if (FWAppObj.FWHost.isADCTextFile)
                return ModuleHelperTPR.m_controllerHelper.ADCStopTime * 100000000;
            else
                return ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.GetSignalStopTime();
        }

        public ShortDisplayPoint PlotDataGet(double startTime, double stopTime, Int32 numberOfSamples, int channelNumber)
        {            
            // Argument order differs from this method's signature: the engine takes the channel
            // number first.
            return ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.GetSignalPlotDetails(channelNumber,startTime,stopTime,numberOfSamples);
        }

        public bool PutLoadWaveformFile(string path)
        {
            // Cleared on every call, even when nothing is loaded, which undoes the flag
            // PutClearCapture sets when the host is idle.
            CommonHelper.clearTestResultsForLoadTrace = false;            
            bool fileLoaded = false;            
            if (!string.IsNullOrEmpty(path))
            {
                // The file is loaded only when the host is not BUSY. The path's existence is not
                // checked here, so true means only that the engine was asked to load it.
                if (FWAppObj.FWHost.HostState != HostState.BUSY)
                {                    
                    ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.LoadSignalCaptureFile(path);
                    LordeLix.QIHelper.CurrentTestID = "";
                    fileLoaded = true;
                }
            }            
            return fileLoaded;
        }

        public bool WaveformFilePut(string path, bool Onlyresetparams)
        {
            CommonHelper.clearTestResultsForLoadTrace = false;
            // Both resets run before the BUSY check, so a call made while BUSY still drops the
            // previous waveform test object.
            CommonHelper.TestObj_Waveform = null;
            if (FWAppObj.FWHost.HostState != HostState.BUSY)
            {
                CommonHelper.PresentExecuTestEnum = ComplianceTestEnum.TestNotstarted;
                // Clearing all three source flags and both Tek times first keeps one file type's
                // settings from leaking into the next. With Onlyresetparams true, the method stops
                // after this reset and returns false.
                FWAppObj.FWHost.isPicoScopeFile = false;
                FWAppObj.FWHost.isTekScopeFile = false;
                FWAppObj.FWHost.isADCTextFile = false;
                ModuleHelperTPR.m_controllerHelper.TekStartTime = 0;
                ModuleHelperTPR.m_controllerHelper.TekStopTime = 0;                
                if (File.Exists(path) && !Onlyresetparams)
                {
                    // The type is chosen by Contains on the whole path, in the order .wfm, .txt,
                    // .log, then native capture. A folder name containing ".txt" therefore selects
                    // the ADC branch.
                    if (path.Contains(".wfm"))
                    {
                        FWAppObj.FWHost.isTekScopeFile = true;
                        ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle = FWAppObj.FWHost.SignalClassFactory.GetSignalObject(path);
                        ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.Name = "SignalFile";
                        ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.CreateDisplayBuffer = true;
                        ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.ReadWaveform();
                        // Stop time is record length times SampleRate times 100000000, cast to
                        // long. For example, 1000 samples at a SampleRate of 1E-09 gives 1000 ×
                        // 1E-09 × 1E8 = 100.
                        ModuleHelperTPR.m_controllerHelper.TekStopTime = (long)(ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.RecordLength * ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.SampleRate * 100000000);
                        // Both load states are set to READY at once, so GetFileReadStatus reports
                        // the file as loaded without waiting for the data store.
                        CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate = HostState.READY;
                        CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate = HostState.READY;
                        // Edge timings are written only when the Demodulation configuration item
                        // is enabled.
                        if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Demodulation))
                            DecodeFSKPacket();
                    }
                    else if (path.Contains(".txt"))
                    {
                        // Text and log files both set isADCTextFile, so they share channel 19 and
                        // the ADC start and stop times. Only the decode call differs.
                        FWAppObj.FWHost.isADCTextFile = true;
                        CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate = HostState.READY;
                        CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate = HostState.READY;
                        ModuleHelperTPR.m_controllerHelper.decodeADCtimeperiod();                        
                    }
                    else if (path.Contains(".log"))
                    {
                        FWAppObj.FWHost.isADCTextFile = true;
                        CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate = HostState.READY;
                        CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate = HostState.READY;
                        ModuleHelperTPR.m_controllerHelper.DecodeDMA3data();
                    }
                    else
                    {
                        // A native capture resets the test list and current test ID, then clears
                        // TekScopewfmFIle so no Tek waveform stays attached.
                        CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
                        LordeLix.QIHelper.CurrentTestID = "";
                        ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.LoadSignalCaptureFile(path);
                        ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle = null;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs only after ReadWaveform in WaveformFilePut has filled TekScopewfmFIle. Errors,
        /// including file errors, are logged and not rethrown.
        /// </summary>
        private void DecodeFSKPacket()
        {
            try
            {
                double centerfreq = 128000;
                double maxfreq = 360000;
                double centertol = 2;
                double tol = 2;

                // These are the reciprocals of the two frequencies above: 1/128000 = 7.8125E-06
                // and 1/360000 ≈ 2.78E-06 seconds.
                double centerUi = 7.8125E-06;
                double maxUi = 2.7777777777777778E-06;
                double ctrllowUi = centerUi - (centerUi * centertol / 100);
                double ctrlhighUi = centerUi + (centerUi * centertol / 100);

                double highUi = maxUi - (maxUi * tol / 100);
                double lowUi = maxUi + (maxUi * tol / 100);

                double high = ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.HighValue;
                double low = ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.LowValue;
                // The waveform's own high and low levels are passed to Edge, so crossings are
                // measured against this capture's levels.
                Edge edgeCriteria = new Edge(50, 10, high, low, EdgeType.eRiseAndFallEdge);

                long recordLength = ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.RecordLength;
                double sampleRate = ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.SampleRate;


                List<EdgeData> edges = new List<EdgeData>();
                // Searches the whole record, from sample 0 to recordLength, and fills edges.
                ModuleHelperTPR.m_controllerHelper.TekScopewfmFIle.FindEdgeCrossings(0, recordLength, edgeCriteria, ref edges);

                string path = FWAppObj.FWHost.AppDataFolder + "\\SampleFiles\\edge.csv";

                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                using (StreamWriter writer = new StreamWriter(path))
                {
                    // The first loop finds the first rising edge and uses it only as the
                    // reference. The loc++ after the loop moves past it so it is not written as a
                    // row.
                    int loc = 0;
                    double prev = 0;
                    for (; loc < edges.Count; loc++)
                    {
                        if (edges[loc].Type == EdgeType.RISING)
                        {
                            prev = edges[loc].EdgeValue;
                            break;
                        }
                    }
                    // If no rising edge exists, loc is already edges.Count, and after this step
                    // the second loop writes nothing but the header.
                    loc++;
                    double timediff = 0;
                    double period = 0;
                    double ui = 0;
                    writer.WriteLine("time, period, UI(sec), Freq(kHz)\n");
                    for (; loc < edges.Count; loc++)
                    {
                        // Falling edges are skipped, so each row measures rising edge to rising
                        // edge. For example, rising edges at 100 and 220 with a falling edge at
                        // 150 give the row "220, 120, 120×sampleRate".
                        if (edges[loc].Type == EdgeType.RISING)
                        {
                            timediff = edges[loc].EdgeValue - prev;
                            period = timediff * sampleRate;
                            string buf = string.Format("{0}, {1}, {2}", edges[loc].EdgeValue, timediff, period);
                            prev = edges[loc].EdgeValue;
                            writer.WriteLine(buf);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DecodeFSKPacket() -> ", ex);
            }
        }

        /// <summary>
        /// Keeps values from the first iLimit entries that land in histogram buckets holding at
        /// least 3 of those entries, and returns them in their original order.
        /// </summary>
        public List<double> RemoveNoiseUsingHistogram(List<double> series,int iLimit)
        {
            List<double> edge_acceptable = new List<double>();

            try
            {
                int histBucketWidth = 10;
                int histBucketLimit = 3;

                // Min and Max cover the whole series even when only a prefix is counted, so every
                // counted value has a valid bucket. An empty series throws here, and the catch
                // returns an empty list.
                double minData = series.Min();
                double maxData = series.Max();
                // With 10-wide buckets, the range 0 to 25 gives ceil(2.5) = 3, and one extra slot
                // holds the maximum. When all values are equal, there is 0 range and a single
                // bucket.
                int noOfBucket = (int)Math.Ceiling((maxData - minData) / histBucketWidth);

                int[] histogram = new int[noOfBucket + 1];

                // iLimit is capped at the series length. A negative limit skips both loops and
                // gives an empty result.
                if (iLimit > series.Count)
                    iLimit = series.Count;

                int i = 0;
                for (; i < iLimit; i++)
                {
                    int index = (int)Math.Floor((series[i] - minData) / histBucketWidth);
                    histogram[index]++;
                }

                for (i = 0; i < iLimit; i++)
                {
                    double value = series[i];
                    int index = (int)Math.Floor((value - minData) / histBucketWidth);
                    int range = histogram[index];
                    // Example: {0, 3, 5, 25, 8} puts 0, 3, 5 and 8 in bucket 0 (count 4) and 25 in
                    // bucket 2 (count 1), so 25 is dropped.
                    if (!(range < histBucketLimit))
                    {
                        edge_acceptable.Add(value);
                    }
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "RemoveNoiseUsingHistogram() -> ", ex);
            }
            return edge_acceptable;
        }

        public void PutClearCapture()
        {
            // While BUSY, a live capture is running. The plot is turned off, plot and packet data
            // are cleared, the streamer restarts on voltage and current, and plotting resumes only
            // after the plot is reset to those channels.
            if (FWAppObj.FWHost.HostState == HostState.BUSY)
            {
                List<MeasurementChannels> sigChList = new List<MeasurementChannels>();
                sigChList.Add(MeasurementChannels.Voltage);
                sigChList.Add(MeasurementChannels.Current);
                CommonHelper.GRLplot.m_objSniffer.PlotEnabled = false;
                CommonHelper.GRLplot.m_objSniffer.ClearAllPlotData();
                ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.m_objStreamerData.ClearAllPacketData();
                ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.StartStreamer("QiSignalCapture", sigChList, 167, false, true);
                CommonHelper.GRLplot.ResetPlot(sigChList);
                CommonHelper.GRLplot.m_objSniffer.PlotEnabled = true;
            }
            else
            {
                // When idle, a loaded trace is cleared instead. The flag tells the rest of the
                // program to drop results, and report paths, authentication packets, the
                // certificate byte count and the power data model are reset.
                CommonHelper.clearTestResultsForLoadTrace = true;
                CommonHelper.GRLplot.m_objSniffer.ClearAllPlotData();
                FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Clear();
                FWAppObj.FWHost.PacketDataManager.CertificateChainTotalBytes = 0;
                CommonHelper.CurrentReportFilePath = "";
                FWAppObj.FWHost.DirTempreport = "";
                FWAppObj.FWHost.PowerDataModel = PowerDataModel.GetPowerDataModelService(true);               
            }
        }        

        public List<TestResultsModel> GetWaveformTestResult()
        {
            TestResultSummaryModel testResultModel = new TestResultSummaryModel();
            // Builds results from the waveform test object set elsewhere. WaveformFilePut sets
            // that object to null. The summary model is filled by ref and then discarded.
            List<TestResultsModel> testResults = ModuleHelperTPR.m_controllerHelper.CreateTestResultForWaveform(CommonHelper.TestObj_Waveform,ref testResultModel);
            return testResults;
        }

        public List<CClinePacket> GetFilteredPackets(string Filteredpacket)
        {
            List<CClinePacket> packets = new List<CClinePacket>();
            List<QIPktData> clonedPackets = new List<QIPktData>();
            // A null, empty or literal "null" filter takes the last branch, which returns the
            // newest 1000 packets.
            if (Filteredpacket  != null && Filteredpacket != "" && Filteredpacket != "null")
            {
                string[] Filteredpacketlst = Filteredpacket.Split(new char[] { ',' });
                // "All Messages" anywhere in the string wins over every other token and returns
                // the whole store, with no 1000-packet cap.
                if(Filteredpacket.Contains("All Messages"))
                    clonedPackets = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore;
                else
                {
                    if (Filteredpacketlst.Length != 0)
                    {
                        if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore?.Count > 0)
                        {
                            for (int k = 0; k < Filteredpacketlst.Length; k++)
                            {
                                // Tokens are matched in order and results are appended, so a
                                // repeated token, or both "Tester Status Messages" and "Qi
                                // Messages", can add the same packet more than once. Other tokens
                                // must equal PktType exactly, and spaces after commas are not
                                // trimmed.
                                if (Filteredpacketlst[k].Contains("Tester Status Messages"))
                                    clonedPackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.FindAll(x => x.IsFWassertionMsg == true));
                                else if (Filteredpacketlst[k].Contains("Qi Messages"))
                                    clonedPackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.FindAll(x => x.IsFWassertionMsg == false));
                                else
                                    clonedPackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.FindAll(x => x.PktType == Filteredpacketlst[k]));
                            }
                        }
                    }
                    else
                    {
                        if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore?.Count > 1000)
                            clonedPackets = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.GetRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count - 1000, 1000);
                        else
                            clonedPackets = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore;
                    }
                }
                if (clonedPackets.Count > 0)
                    packets = clonedPackets.Select(packet => new CClinePacket(packet)).ToList();
            }
            else
            {
                // Example: with 1500 stored packets, GetRange(500, 1000) returns the newest 1000.
                // A null store leaves clonedPackets null, and the ?.Count check below then returns
                // an empty list.
                if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore?.Count > 1000)
                    clonedPackets = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.GetRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count - 1000, 1000);
                else
                    clonedPackets = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore;                
                if (clonedPackets?.Count > 0)
                    packets = clonedPackets.Select(packet => new CClinePacket(packet)).ToList();
            }
            return packets;
        }

        public List<CClinePacket> GetAuthenticationMessages()
        {
            List<CClinePacket> packets = new List<CClinePacket>();
            // Stops one short of the end so each packet can read its successor. The last packet's
            // link is left unchanged, and an empty or single-item store skips the loop.
            for (int i = 0; i < FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Count - 1; i++)
            {
                FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[i].m_NextQImsgDif.index = FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[i + 1].Index;
                // The gap is the next packet's start minus this packet's stop. For example, stop
                // 500 and next start 800 give 300. The stored packets are changed in place.
                FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[i].m_NextQImsgDif.TimeDifference = FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[i + 1].startTick - FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[i].stopTick;
            }
            for (int i = 0; i < FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Count; i++)
            {
                // Wrapping happens after linking, so each CClinePacket is built from a packet
                // whose next-message index and gap are already set.
                packets.Add(new CClinePacket(FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[i]));                
            }
            return packets;
        }
    }
}
