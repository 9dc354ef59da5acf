/*
 * Gathers real-time sample chunks from the host data manager's coil, rectifier and temperature
 * lists into a DataStore. It saves that store as a trace file when it grows too large, reloads
 * saved traces and decodes their packets. Initialize sets up the store and decode engine, then
 * loops calling the ADC decode and SignalUpdate_Timer_Tick while PlotEnabled is set. Each tick
 * copies only the chunks added since the last tick, using three per-list counters. It buffers
 * them, flushes them into the store, and after about 2000 coil chunks calls PlotMemoryHandling,
 * which saves, resets and trims the source lists. forceStop and waitForSafeSaver coordinate the
 * tick with saving, and one of InitilizePlotObjects, Initialize or ResetPlot must run before the
 * store, engine or packet reader are used.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using System.Reflection;
using AppFrameWork.DataBaseInfo;
using PelvoTec;
using System.Runtime.CompilerServices;
using AppFrameWork.PacketStreaming.ImpedanceData;

namespace TelroTra
{
    public partial class SnifferDataNew
    {
        /// <summary>
        /// Holds chunks copied from the three RT lists but not yet written to the data store. It is
        /// emptied after each flush and replaced on every reset, so unflushed chunks are dropped at
        /// that point.
        /// </summary>
        private List<RTDataChunk> _dataChunks = null;

        /// <summary>
        /// A packet-store count above this makes PlotMemoryHandling save and reset even when the
        /// store size is still under PlotMemoryLimit.
        /// </summary>
        int _packetlimit = 200000;
        /// <summary>
        /// Each counter is the index of the first chunk in its RT list that has not been copied
        /// yet. A tick reads from the counter up to the list count taken at its start, then moves
        /// the counter to that count; for example, counter 10 and count 15 copies indices 10 to 14
        /// and leaves the counter at 15.
        /// </summary>
        private int _signalCounter_rect = 0,
            _signalCounter_Coil = 0,
            _signalCounter_temp = 0;
            private int _packetCounter = 0;
        /// <summary>
        /// Counts coil chunks visited across ticks; once it passes 2000 the tick runs the memory
        /// check and sets it back to zero.
        /// </summary>
        private int _signaliterate = 0;

        /// <summary>
        /// Decode engine taken from the TPT or TPR library according to the app mode;
        /// ReadCClinedatefromFile uses it to decode packets read from a trace.
        /// </summary>
        private iMessageDecode _engine = null;
        public List<MeasurementChannels> _measurementChannels = null;
        private DataStore _dataStore = null;
        /// <summary>
        /// While set, the tick returns at once and the copy and flush loops break, so no new
        /// samples reach the store. SaveTraceActual sets it, and each setup or reset method clears
        /// it.
        /// </summary>
        private bool forceStop = false;
        private bool isDebug = false;
        private StreamWriter m_DebugLog = null;
        private bool enSigUpdateTimer = false;

        public bool ForceStop
        {
            get { return forceStop; }
            set { forceStop = value; }
        }

        public DataStore GetDataStoreHandle
        {
            get { return _dataStore; }
        }

        /// <summary>
        /// Created empty with the object; ReverttoTempdataStorage takes an object of this type to
        /// restore saved decode settings.
        /// </summary>
        public Temperarydatastorage temperarydatastorageForOfflineReset = null;
        /// <summary>
        /// Keeps the channel list and subscribes to the manager's ResetSniffer event so a reset
        /// zeroes the counters. No data store is built here, so a setup method has to run before
        /// data is added or saved.
        /// </summary>
        public SnifferDataNew(List<MeasurementChannels> measurementChannels)
        {
            _measurementChannels = measurementChannels;
            GRLRTDataManager.ResetSniffer += GRLRTDataManager_ResetSniffer;
            temperarydatastorageForOfflineReset = new Temperarydatastorage();
        }

        /// <summary>
        /// Data store obj created here using templist
        /// </summary>
        public void InitilizePlotObjects()
        {
            // Clearing forceStop lets the tick and the DMA3 push add data again after a save has
            // stopped them.
            forceStop = false;
            _dataStore = new DataStore();
            // The channel list goes into the new store before any raw data is added to it.
            _dataStore.UpdateChannelList(_measurementChannels);
            _dataChunks = new List<RTDataChunk>();
            CClinepacketread = new ReadPacketDatafromFile();
            // Same engine choice as ResetPlot: the TPT decode engine in the two TPT modes, the TPR
            // engine in every other mode.
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
            {
                _engine = QIAPIEngine.GetQIAPIEngine().qiApiLib_TPT.m_qImessageDecodeEngine;
            }
            else
            {
                _engine = QIAPIEngine.GetQIAPIEngine().qiApiLib_TPR.m_qImessageDecodeEngine;
            }
        }

        /// <summary>
        /// Data store obj created here using templist
        /// </summary>
        public void Initialize()
        {
            forceStop = false;
            _dataStore = new DataStore();
            _dataStore.UpdateChannelList(_measurementChannels);
            _dataChunks = new List<RTDataChunk>();
            CClinepacketread = new ReadPacketDatafromFile();
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
            {
                _engine = QIAPIEngine.GetQIAPIEngine().qiApiLib_TPT.m_qImessageDecodeEngine;
            }
            else
            {
                _engine = QIAPIEngine.GetQIAPIEngine().qiApiLib_TPR.m_qImessageDecodeEngine;
            }
            // When this config flag is on, each tick returns before copying anything until
            // SyncPlotInitTime reports both rectifier and coil lists ready.
            EnabledCoilVolt = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.IsEnableCoilVoltageCalculation);
            // Routes chunks from the DMA3 decoder straight into this store through
            // UpdateMPPTPTDMA3DataToStore, skipping the tick's buffer and time-span check.
            FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.PushMPPTPTDataToStore = UpdateMPPTPTDMA3DataToStore;
            // The loop has no exit, so Initialize does not return on its own and the calling
            // thread keeps decoding and ticking. When PlotEnabled is false, as during
            // PlotMemoryHandling's reset, a pass does no work.
            while (true)
            {
                if (PlotEnabled)
                {
                    {
                        // The ADC decode runs first so the RT lists hold the newest decoded chunks
                        // before the tick reads them.
                        FWAppObj.FWHost.RTDataManager.OnADCDecodeTimerElapsed(null, null);
                        SignalUpdate_Timer_Tick();
                    }
                }

            }
            
        }

        

        /// <summary>
        /// Reset the temporary data store
        /// </summary>
        private void GRLRTDataManager_ResetSniffer()
        {
            // With the counters at zero, the next tick reads each RT list from index 0 again. The
            // new buffer discards chunks that were copied but not yet flushed.
            try
            {
                _signalCounter_Coil = 0;
                _signalCounter_rect = 0;
                _signalCounter_temp = 0;
                _packetCounter = 0;
                _dataChunks = new List<RTDataChunk>();
                
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Builds a fresh data store and packet reader for the given channel list, and picks the
        /// TPT decode engine in C3_TPT or MPP_TPT mode and the TPR engine otherwise.
        /// </summary>
        public void ResetPlot(List<MeasurementChannels> measurementChannels)
        {
            try
            {
                forceStop = false;
                _measurementChannels = measurementChannels;
                _dataStore = new DataStore();
                _dataStore.UpdateChannelList(_measurementChannels);
                _dataChunks = new List<RTDataChunk>();
                CClinepacketread = new ReadPacketDatafromFile();
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                {
                    _engine = QIAPIEngine.GetQIAPIEngine().qiApiLib_TPT.m_qImessageDecodeEngine;
                }
                else
                {
                    _engine = QIAPIEngine.GetQIAPIEngine().qiApiLib_TPR.m_qImessageDecodeEngine;
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C2Sniffer-> ResetPlot()" + exp);
            }
        }

        /// <summary>
        /// Set by SaveTrace. PlotMemoryHandling polls it once a second and stops waiting when it is
        /// false or after 120 polls.
        /// </summary>
        public bool IsSaveTrace = false;
        private string m_strDir = "";
        private string m_strFilename = "";
        private string m_strCopyfiles = "";
        /// <summary>
        /// Records the directory, file name and copy list, logs the flag, then runs the save on the
        /// calling thread through SaveTraceActual.
        /// </summary>
        public bool SaveTrace(string strDir,string strFilename,string strCopyfiles = "")
        {
                m_strDir = strDir;
                m_strFilename = strFilename;
                m_strCopyfiles = strCopyfiles;
                IsSaveTrace = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                    String.Format("IsSaveTrace is set to {0}", IsSaveTrace));
            bool blSaved = SaveTraceActual(strDir, strFilename, strCopyfiles);
            return false;
        }

        /// <summary>
        /// Set while a tick is running. In the BUSY host state, SaveTraceActual polls it before
        /// saving so the save does not start in the middle of a tick.
        /// </summary>
        bool waitForSafeSaver = false;
        /// <summary>
        /// Save the trace.
        /// </summary>
        /// <param name="strDir"></param>
        /// <param name="strFilename"></param>
        /// <param name="strCopyfiles"></param>
        private bool SaveTraceActual(string strDir, string strFilename, string strCopyfiles)
        {
            bool result = false;
            try
            {
                // forceStop is raised before waiting, so a tick that starts now returns at once
                // and the store is not written during the save.
                forceStop = true;
                // Each attempt waits 100 ms, and the loop breaks once count reaches 51, so the
                // wait lasts at most about 5.1 seconds. The wait only happens when the host is
                // BUSY.
                int NoOfAttempts = 50;
                int count = 0;
                if (FWAppObj.FWHost.HostState == HostState.BUSY)
                {
                    while (waitForSafeSaver)
                    {
                        StaticHelpers.TimerDelay(100);
                        count++;
                        if (count > NoOfAttempts)
                        {
                            break;
                        }
                    }
                }
               
                // With no store there is nothing to save, and the result is false.
                if (_dataStore != null)
                    result = _dataStore.SaveTrace(strDir, strFilename, strCopyfiles);
                else
                    result = false;

                // The packet store is cleared after every save attempt, which also brings its
                // count back under _packetlimit for PlotMemoryHandling.
                FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Clear();
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                    String.Format("{0}", exp));
            }
            return result;
        }

        /// <summary>
        /// Loads a saved trace into the store, creating the plot objects first if none exist. The
        /// non-alternate path then reads extra test details, optionally decodes signal and coil
        /// data, reloads packets from the temp folder and may write an RMS log.
        /// </summary>
        public void ReloadSavedTrace(string strfilename,bool decodeSignalData = false,bool decodeCoilRawData = false)
        {
            if (_dataStore == null)
                InitilizePlotObjects();
            // The tick reads this flag to decide whether coil chunks are copied at all.
            AppController.isEnableDMA_1 = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.IsEnableCoilVoltageCalculation);

            if (!FWAppObj.FWHost.isPicoScopeFile)
            {
                // Load file
                string result;
                bool json;
                _dataStore.LoadTrace(strfilename, out result,out json);

                // Deserialize AdditionalDTestDetails
                string tempMDataPath = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\Temp\";
                // Of the json files in the temp folder, the first whose name contains
                // "AdditionalInfo" (ignoring case) is used. It is deserialized only in the two TPT
                // modes.
                var files = Directory.GetFiles(tempMDataPath, @"*.json*");
                string targetFile = files.FirstOrDefault(f => Path.GetFileName(f).IndexOf("AdditionalInfo", StringComparison.OrdinalIgnoreCase) >= 0);
                if (targetFile != null && File.Exists(targetFile) && (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                {
                    var json1 = File.ReadAllText(targetFile);
                    ElteNor.QIHelper.AdditionalTestInfo = (ElteNor.AdditionalTestDetails)JSONSerializer.Deserialize(typeof(ElteNor.AdditionalTestDetails), json1);
                }
                // Any result other than "SUCCESS" empties the store, but the later steps of this
                // method still run.
                if (result != "SUCCESS")
                {
                    _dataStore.ClearAllData();
                }
                // The data manager is reset before decoding so the decoded signal starts from a
                // cleared state.
                if (decodeSignalData)
                {
                    // Decode signal data
                    FWAppObj.FWHost.RTDataManager.ResetDataManager();
                    _dataStore.DecodeSignalwithTrace(tempMDataPath);
                }
                StatusWindow.UpdateTestStepStatus("Packet decode : 40%");

                // Packets are reloaded only when both pktdata.gpkt and mdata.gdat exist. Otherwise
                // the packet store is cleared so packets from an earlier trace do not remain.
                if (File.Exists(tempMDataPath + "pktdata.gpkt") && File.Exists(tempMDataPath + "mdata.gdat"))
                    ReadCClinedatefromFile(1000000, tempMDataPath, strfilename);
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                        "ReloadSavedTrace->#################### File not Found #######################");
                    FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Clear();
                }

                bool ismetalplateEnable = false;
                // The RMS log is written only in the two TPR modes and only when the RMS log flag
                // is on.
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR) && QIHelper.IsEnableRMSLog)
                {
                    LogRMSInfo();
                }
                // The single & evaluates both flags, and the result is the same as with &&. The
                // coil raw data is decoded from an empty AdcRawData with the flag true.
                if (QIHelper.IsEnableDMA2RMSLog & decodeCoilRawData)
                {
                    FWAppObj.FWHost.RTDataManager.DecodeCoilRawDataForC3Gen2(new AdcRawData(0, null), true);
                }
            }
            else
            {
                string errormsg;
                // When the host's isPicoScopeFile flag is set, the alternate loader fills the
                // store instead, and none of the temp-folder steps run.
                _dataStore.LoadPicoScopeTraceFile(strfilename, out errormsg);
            }
            // A packet load left BUSY is moved to READY once loading is done.
            if (_dataStore.CClinePktLoadstate == HostState.BUSY)
                _dataStore.CClinePktLoadstate = HostState.READY;
        }

        /// <summary>
        /// Replaced by each setup method. After ReadFile it holds the packet header and the decoded
        /// messages that the engine and UpdatedPacketHeader read.
        /// </summary>
        public ReadPacketDatafromFile CClinepacketread = null;

        /// <summary>
        /// Reads the saved packets of a trace from its extracted folder. The packet counter, the
        /// packet store and the last message index are reset first, so the reloaded packets replace
        /// the old ones.
        /// </summary>
        public void ReadCClinedatefromFile(int iMsgInd, string strFolderLoc, string strTraceFile)
        {
            try
            {
                _packetCounter = 0;
                FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Clear();
                FWAppObj.FWHost.RTDataManager.m_lastQImsgIndex = 0;
                // The engine's message list is cleared only after the file is read, then the new
                // messages are decoded.
                CClinepacketread.ReadFile(iMsgInd, strFolderLoc);
                _engine.ResetMsgList();
                // The engine is in offline mode only for this batch and is switched back
                // afterwards, so live decoding that follows runs in its normal mode.
                _engine.IsOffline = true;
                _engine.DecodeCClineInfo(CClinepacketread.DecodedPacketMsgs);
                _engine.IsOffline = false;
            }
            catch (Exception e)
            {
                // A failed read puts the load state back to Idle, so the host is not left waiting
                // on a half-read load.
                _dataStore.CClinePktLoadstate = HostState.READY;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SnifferDataNew:ReadCClinedatefromFile(" + strTraceFile + "):" + e);
            }
        }

        /// <summary>
        /// Reads the whole payload file into the streamer service's raw byte queue, applies the
        /// trace header settings, resets the engine's counts and list, and decodes in offline mode.
        /// </summary>
        private void Approach2ForPktDecode(string QIpktLoc, int iMsgInd)
        {
            DataStreamService streamerService = DataStreamService.getDatastreamerServiceObj();
            using (FileStream fsSource = new FileStream(QIpktLoc + "QIpktPayload.bin", FileMode.Open, FileAccess.Read))
            {

                using (BinaryReader reader = new BinaryReader(fsSource))
                {
                    long filesize = fsSource.Length;

                    // The entire file is read in one call, and then each byte is queued in file
                    // order.
                    List<byte> SPacketBasicData = reader.ReadBytes((int)filesize).ToList();

                    Queue<byte> thebytes = new Queue<byte>();
                    foreach (var item in SPacketBasicData)
                    {
                        thebytes.Enqueue(item);
                    }

                    // The streamer's raw queue is replaced with the file bytes, not appended to.
                    streamerService.m_objStreamerData.m_RawDataQueue = thebytes;
                }
            }

            // The header is applied before decoding so the decode uses the trace's app mode, spec
            // version and assertion flags.
            UpdatedPacketHeader();
            _engine.ResetAllMsgCount();
            _engine.ResetMsgList();
            _engine.IsOffline = true;
            streamerService.m_objStreamerData.DecodeQIData();
        }

        /// <summary>
        /// The Initialize loop ticks only while this is true; PlotMemoryHandling clears it for the
        /// length of its reset.
        /// </summary>
        public bool PlotEnabled = true;

        private void SignalUpdate_Timer_Tick()
        {
            if (forceStop) return;
            // This flag tells SaveTraceActual a tick is running. It is cleared before the memory
            // check, whose save waits on it, and after the try, which an early return also reaches.
            waitForSafeSaver = true;
            try
            {
                if (FWAppObj.FWHost.RTDataManager == null) return;
                if (FWAppObj.FWHost.RTDataManager.RTDataStore_Coil == null) return;
                List<RTDataChunk> tempdata = FWAppObj.FWHost.RTDataManager.RTDataStore_Coil;
                List<RTDataChunk> tempdata1 = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect;
                List<RTDataChunk> tempdata2 = FWAppObj.FWHost.RTDataManager.RTDataStore_Temp;
                int coilIndex = 0;
                // Outside QIPro, with DMA1 disabled, coilIndex stays 0. The coil list is then
                // skipped and its counter set to 0, and because _signaliterate only grows in the
                // coil loop, the memory check is not reached either.
                if (FWAppObj.FWHost.AppMode == AppModule.QIPro || AppController.isEnableDMA_1)//QiPro is default DMA1
                    coilIndex = FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Count;
                int rectIndex = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Count;
                int tempIndex = FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count;
                // Returning here leaves the counters unchanged, so chunks are copied later from
                // where they were, once the lists are aligned.
                if (EnabledCoilVolt)
                {
                    if (!SyncPlotInitTime()) return;
                }
                if (coilIndex > 0)
                {
                    // Null entries are passed over, and each visited index adds one to
                    // _signaliterate whether or not it is null.
                    for (int i = _signalCounter_Coil; i < coilIndex; i++)
                    {
                        _signaliterate++;
                        if (forceStop) { break; }
                        if (tempdata[i] != null)
                            _dataChunks.Add(tempdata[i]);
                        else
                        {

                        }
                    }
                }
                if (rectIndex > 0)
                {
                    for (int i = _signalCounter_rect; i < rectIndex; i++)
                    {
                        if (forceStop) { break; }
                        if (tempdata1[i] != null)
                            _dataChunks.Add(tempdata1[i]);
                        else
                        {

                        }
                    }
                }
                if (tempIndex > 0)
                {
                    for (int i = _signalCounter_temp; i < tempIndex; i++)
                    {
                        if (forceStop) { break; }
                        if (tempdata2[i] != null)
                            _dataChunks.Add(tempdata2[i]);
                        else
                        {

                        }
                    }
                }
                // Chunks from all three lists are flushed together only once their timestamps span
                // more than 0.1.
                if (_dataChunks.Count > 0)
                {
                    long StartTime = _dataChunks[0].TimeStamp;
                    double EndTime = 0;
                    if (_dataChunks.Count > 0)
                        EndTime = _dataChunks[_dataChunks.Count - 1].TimeStamp;
                    // The timestamps are whole numbers, so any difference of 1 or more passes. For
                    // example, first 500 and last 500 stay buffered, while first 500 and last 501
                    // are flushed.
                    if (EndTime - StartTime > 0.1)
                    {
                        // The debug property is read at each flush. When it is on, the buffer is
                        // written to the CSV log before going into the store.
                        isDebug = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DebugFwDebug);
                        if (isDebug) WriteDatatoCSV(_dataChunks);

                        {
                            foreach (RTDataChunk dataChunk in _dataChunks)
                            {
                                foreach (KeyValuePair<int, RTChannelData> item in dataChunk.ChannelInfo)
                                {
                                    if (forceStop) { break; }
                                    // Each channel of a chunk is stored under its channel key with
                                    // the chunk's timestamp and ticks per sample.
                                    _dataStore.AddRawData(item.Key, item.Value.Data, dataChunk.TimeStamp, dataChunk.TicksPerSample);
                                }
                            }

                            _dataChunks.Clear();
                        }
                    }
                }

                // The counters take the counts read at the start of this tick, so chunks appended
                // during the tick are picked up on the next one.
                _signalCounter_Coil = coilIndex;
                _signalCounter_rect = rectIndex;
                _signalCounter_temp = tempIndex;
                // A check runs after more than 2000 coil chunks; at 2001 visits it runs and the
                // count goes back to zero.
                if (_signaliterate > 2000)
                {
                    waitForSafeSaver = false;
                    PlotMemoryHandling();
                    _signaliterate = 0;
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C2SnifferNew -> SignalUpdate_Timer_Tick()" + exp);
            }
            waitForSafeSaver = false;
        }

        /// <summary>
        /// Callback from the DMA3 decoder that writes each chunk's channels straight into the
        /// store. A forceStop break only ends the inner loop, and each later chunk then breaks at
        /// its first channel.
        /// </summary>
        private void UpdateMPPTPTDMA3DataToStore(List<RTDataChunk> dataChunk)
        {
            try
            {
                for (int i = 0; i < dataChunk.Count; i++)
                {
                    foreach (KeyValuePair<int, RTChannelData> item in dataChunk[i].ChannelInfo)
                    {
                        if (forceStop) { break; }
                        _dataStore.AddRawData(item.Key, item.Value.Data, dataChunk[i].TimeStamp, dataChunk[i].TicksPerSample);
                    }
                }

            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", MethodBase.GetCurrentMethod().Name, exp));
            }
        }

        /// <summary>
        /// Returns false while either the rectifier or the coil list holds 2 or fewer chunks, which
        /// keeps the tick waiting. Once both hold at least 3, it returns true; for example, rect 3
        /// and coil 2 gives false, and rect 3 and coil 3 gives true.
        /// </summary>
        public bool SyncPlotInitTime()
        {

            bool result = false;
            if (FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Count > 2 && FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Count > 2)
            {
                // Only before any chunk has been copied (both counters zero) are the first
                // timestamps compared and logged. Otherwise the result is true straight away.
                if (_signalCounter_rect < 1 && _signalCounter_Coil < 1)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Initial_RTDataStore_React:" + FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.First().TimeStamp.ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Initial_RTDataStore_Coil:" + FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.First().TimeStamp.ToString());

                    for (int i = 0; i < 2; i++)
                    {
                        if (FWAppObj.FWHost.RTDataManager.RTDataStore_Rect[i].TimeStamp > FWAppObj.FWHost.RTDataManager.RTDataStore_Coil[0].TimeStamp)
                        {
                            if (i > 0)
                            {
                                FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.RemoveRange(0, i - 1);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "RTDataStore_React:" + FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.First().TimeStamp.ToString());
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "RTDataStore_Coil:" + FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.First().TimeStamp.ToString());
                                result = true;
                                break;
                            }
                            else
                            {
                                result = true;
                                break;
                            }
                        }
                        else
                        {
                            result = true;
                            break;
                        }
                    }
                }
                else result = true;
            }
            return result;
        }
        /// <summary>
        /// Compared with the store's current file size multiplied by the channel count. For
        /// example, a size of 130 with 4 channels gives 520, which passes 500 and triggers a save.
        /// </summary>
        private double PlotMemoryLimit = 500;
        bool EnabledCoilVolt = false;
        public bool PlotMemoryHandling()
        {
            bool result = false;
            string strDir = FWAppObj.FWHost.AppDataFolder + "SignalFiles";
            // A NaN size skips the check completely, even when the packet store is over
            // _packetlimit.
            double CurrentFileSize = _dataStore.GetCurrentFileSize() * _measurementChannels.Count;
            if (!double.IsNaN(CurrentFileSize))
            {
                if (CurrentFileSize > PlotMemoryLimit || FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count > _packetlimit)
                {
                    string testcaseName = "";
                    // The name is made of the test ID, the current date and time, and the first
                    // and last coil timestamps divided by 100000000 with up to four decimals plus
                    // "S". For example, 250000000 gives "2.5S", which becomes "2_5S" after the
                    // replacements below.
                    if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR || FWAppObj.FWHost.AppMode == AppModule.QIPro)
                        testcaseName = QIHelper.CurrentTestID + "_" + DateTime.Now.ToString().Replace('.', '_') + "_" + (FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.First().TimeStamp / 100000000.0).ToString("#0.####") + "S_" +
                            (FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Last().TimeStamp / 100000000.0).ToString("#0.####") + "S";
                    else
                        testcaseName = ElteNor.QIHelper.CurrentTestID + "_" + DateTime.Now.ToString().Replace('.', '_') + "_" + (FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.First().TimeStamp / 100000000.0).ToString("#0.####") + "S_" +
                            (FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Last().TimeStamp / 100000000.0).ToString("#0.####") + "S";
                    // Spaces, dashes, dots, colons and slashes from the date text and the seconds
                    // are turned into underscores so the name is a single plain file name.
                    testcaseName = testcaseName.Replace(" ", "_");
                    testcaseName = testcaseName.Replace("-", "_");
                    testcaseName = testcaseName.Replace(".", "_");
                    testcaseName = testcaseName.Replace(":", "_");
                    testcaseName = testcaseName.Replace("/", "_");

                    // The save runs on this thread. The loop then polls IsSaveTrace at most 120
                    // times, one second apart, before going on.
                    SaveTrace(strDir, testcaseName, "");

                    int iTimeout = 120;
                    int iTotalTime = 0;
                    while (IsSaveTrace)
                    {
                        StaticHelpers.TimerDelay(1000);
                        iTotalTime++;
                        if (iTotalTime > iTimeout) break;
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(null)+" => Trace saved successfully");
                    // Plotting is paused while the manager and store are reset, then turned back
                    // on after the lists are trimmed.
                    PlotEnabled = false;
                    FWAppObj.FWHost.RTDataManager.ResetDataManager();
                    ResetPlot(_measurementChannels);
                    // The chunks already consumed are removed from the front of each RT list, and
                    // the counters go to zero so the next tick starts at index 0 of what remains.
                    // For example, a coil counter of 3000 on a list of 3010 leaves 10 chunks and
                    // counter 0.
                    FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.RemoveRange(0, _signalCounter_Coil);
                    _signalCounter_Coil = 0;
                    FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.RemoveRange(0, _signalCounter_rect);
                    _signalCounter_rect = 0;
                    FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.RemoveRange(0, _signalCounter_temp);
                    _signalCounter_temp = 0;

                    // Forces a collection after the old store and removed chunks are released.
                    GC.Collect();
                    PlotEnabled = true;
                }
            }
            return result;
        }


        /// <summary>
        /// Only forces a garbage collection, and any exception from it is ignored.
        /// </summary>
        public void PacketMemoryhandle()
        {
            try
            {

                GC.Collect();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies saved decode settings back into the global helpers. The TPR and QIPro modes set
        /// the QIHelper fields, including the rectified-power flag, and other modes set the TPT
        /// fields. A coil type of DMA_Not_Used leaves the current coil selection unchanged.
        /// </summary>
        public void ReverttoTempdataStorage(Temperarydatastorage temperarydatastorage)
        {
            try
            {

                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR || FWAppObj.FWHost.AppMode == AppModule.QIPro)
                {

                    DecodeHelper.DecodedAppmode = temperarydatastorage.appmode;
                    QIHelper.EnabledCustomMode = temperarydatastorage.Custommode;
                    DecodeHelper.DecodedSpecmode = temperarydatastorage.QISpec;
                    QIHelper._dutProfile = temperarydatastorage.tempdutprofile;
                    QIHelper.enableFop256CyclesAssertion = temperarydatastorage.fop255cycle;
                    QIHelper.isRectifiedAndReceivePower = temperarydatastorage.enable_rect_received;
                    AppController.FWVersion = temperarydatastorage.FWversion;


                    if (temperarydatastorage.coilType != CoilType.DMA_Not_Used)
                        QIHelper.SelectedcoilTypeinFW = temperarydatastorage.coilType;
                }
                else
                {
                    DecodeHelper.DecodedAppmode = temperarydatastorage.appmode;
                    ElteNor.QIHelper.EnabledCustomModeTPT = temperarydatastorage.Custommode;
                    DecodeHelper.DecodedSpecmode = temperarydatastorage.QISpec;
                    ElteNor.QIHelper._dutProfileTPT = temperarydatastorage.tempdutprofile;
                    ElteNor.QIHelper.enableFop256CyclesAssertion = temperarydatastorage.fop255cycle;
                    AppController.FWVersion = temperarydatastorage.FWversion;

                    if (temperarydatastorage.coilType != CoilType.DMA_Not_Used)
                        ElteNor.QIHelper.SelectedcoilTypeinFW = temperarydatastorage.coilType;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}-{1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Applies the header of the last file read by CClinepacketread to the global decode
        /// settings, so ReadFile must have run first. The TPR and QIPro branch also sets the coil
        /// peak-to-peak and ASK-error flags, and both branches derive IdentificatioPacketVersion
        /// from the decoded app mode.
        /// </summary>
        public void UpdatedPacketHeader()
        {
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR || FWAppObj.FWHost.AppMode == AppModule.QIPro)
            {
                QIHelper.EnabledCustomMode = CClinepacketread.packetHeaderData.EnabledCustomMode;
                DecodeHelper.DecodedAppmode = CClinepacketread.packetHeaderData.QIAppmode;
                DecodeHelper.DecodedSpecmode = CClinepacketread.packetHeaderData.QI_Spec_Version;
                QIHelper._dutProfile = CClinepacketread.packetHeaderData.dutprofile;
                QIHelper.enableFop256CyclesAssertion = CClinepacketread.packetHeaderData.Fop255cycles;
                QIHelper.isRectifiedAndReceivePower = CClinepacketread.packetHeaderData.enablerect_receivedPow_asrtn;
                QIHelper.isCoilpkpkEnabled = CClinepacketread.packetHeaderData.enable_coilpkpk_assrt;
                QIHelper.isASKPktErrorEnabled = CClinepacketread.packetHeaderData.enable_askError_assrt;
                AppController.FWVersion = CClinepacketread.packetHeaderData.FWver;
                FWAppObj.FWHost.IdentificatioPacketVersion = DecodeHelper.DecodedAppmode.GetDefaultValueDoubleENUM();
                if (CClinepacketread.packetHeaderData.coilType != CoilType.DMA_Not_Used)
                    QIHelper.SelectedcoilTypeinFW = CClinepacketread.packetHeaderData.coilType;
            }
            else
            {
                ElteNor.QIHelper.EnabledCustomModeTPT = CClinepacketread.packetHeaderData.EnabledCustomMode;
                DecodeHelper.DecodedAppmode = CClinepacketread.packetHeaderData.QIAppmode;
                DecodeHelper.DecodedSpecmode = CClinepacketread.packetHeaderData.QI_Spec_Version;
                ElteNor.QIHelper._dutProfileTPT = CClinepacketread.packetHeaderData.dutprofile;
                ElteNor.QIHelper.enableFop256CyclesAssertion = CClinepacketread.packetHeaderData.Fop255cycles;
                AppController.FWVersion = CClinepacketread.packetHeaderData.FWver;
                FWAppObj.FWHost.IdentificatioPacketVersion = DecodeHelper.DecodedAppmode.GetDefaultValueDoubleENUM();
                if (CClinepacketread.packetHeaderData.coilType != CoilType.DMA_Not_Used)
                    ElteNor.QIHelper.SelectedcoilTypeinFW = CClinepacketread.packetHeaderData.coilType;
            }
        }
        /// <summary>
        /// Clear All the saved data  from Data store
        /// </summary>
        public void ClearAllPlotData()
        {
            // A store that was never created is left alone, and nothing is cleared.
            if (_dataStore != null)
            {
                _dataStore.ClearAllData();
                _dataStore.ClearChannelList();
            }
        }
        /// <summary>
        /// Write the Sniffer plot data to CSV for Debug Purposes
        /// </summary>
        /// <param name="lstchunk"></param>
        public void WriteDatatoCSV(List<RTDataChunk> lstchunk)
        {
            try
            {
                // The lock keeps writers on this object from interleaving lines in the shared
                // daily file.
                lock (this)
                {
                    // Slashes in the short date are replaced so the date can sit in a file name,
                    // giving one appended file per day.
                    string currentDate = DateTime.Now.ToShortDateString().Replace('/', '_');
                    string _chSrcName = "CH0-1";
                    string _chSrcNameDynamic = "";
                    double _actualRTStartTime = 0;
                    double _actualRTStopTime = 0;
                    string fileName = FWAppObj.FWHost.AppDataFolder + "LogFiles\\SnifferDataLog" + currentDate + ".csv";
                    using (m_DebugLog = new StreamWriter(fileName, true))
                    {
                        foreach (RTDataChunk item in lstchunk)
                        {
                            _actualRTStartTime = item.TimeStamp;
                            // Chunks whose first channel key is 2 or 3 are labelled CH2-3; all
                            // other chunks are labelled CH0-1.
                            if (item.ChannelInfo.First().Key == 2 || item.ChannelInfo.First().Key == 3) _chSrcName = "CH2-3";
                            else _chSrcName = "CH0-1";

                            // One row per sample of the first channel, paired with the last
                            // channel's sample at the same index, and the time moves on by
                            // TicksPerSample per row. For example, start 1000, ticks 10 and three
                            // samples give times 1000, 1010 and 1020.
                            for (int i = 0; i < item.ChannelInfo.First().Value.Data.Count; i++)
                            {

                                // Only a chunk's first row repeats the start time in the second
                                // column; later rows leave it empty.
                                if (i == 0)
                                    m_DebugLog.WriteLine(_chSrcName + "," + _actualRTStartTime.ToString() + "," + _actualRTStartTime.ToString() + "," + item.ChannelInfo.First().Value.Data[i].ToString()
                                        + "," + item.ChannelInfo.Last().Value.Data[i].ToString());
                                else
                                    m_DebugLog.WriteLine(_chSrcName + ",," + _actualRTStartTime.ToString() + "," + item.ChannelInfo.First().Value.Data[i].ToString()
                                        + "," + item.ChannelInfo.Last().Value.Data[i].ToString());

                                _actualRTStartTime += item.TicksPerSample;
                            }

                        }
                    }


                }


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get RMS packetinfo and write into the csv file
        /// </summary>
        private void LogRMSInfo()
        {
            try
            {
                DataTable csvdata = new DataTable();
                // Keeps the two RMS message types and ASK messages from the packet data manager's
                // list, in their list order.
                List<iMsg> rmslist = FWAppObj.FWHost.PacketDataManager.MsgList.FindAll(x => x.msgType == MsgType.MSG_PCH_RMS || x.msgType == MsgType.MSG_CSEPCH_RMS || x.msgType == MsgType.MSG_ASK);
                string starttime = "Start time (Sec)";
                string stoptime = "Stop time (Sec)";
                string indexcol = "Packet Index";
                string istr = "Packet Name";
                string emstr = "Assert. Name";
                string difstr = "Time Duff. (milliSec)";
                csvdata.Columns.Add(starttime);
                csvdata.Columns.Add(stoptime);
                csvdata.Columns.Add(indexcol);
                csvdata.Columns.Add(istr);
                csvdata.Columns.Add(emstr);
                csvdata.Columns.Add(difstr);
                iMsg prevrow = null;
                // Rows cover indices 0 to Count minus 2, so one or no matching messages produce a
                // file with headers only.
                for (int i = 0; i < rmslist.Count - 1; i++)
                {
                    csvdata.Rows.Add();

                    var row = csvdata.Rows[csvdata.Rows.Count - 1];
                    row[starttime] = rmslist[i].dStartTime;
                    row[stoptime] = rmslist[i].dStopTime;
                    row[indexcol] = rmslist[i].iMsgInd;

                    switch (rmslist[i].msgType)
                    {
                        case MsgType.MSG_PCH_RMS:
                        case MsgType.MSG_CSEPCH_RMS:
                            // PCH RMS and CSEPCH RMS messages get different fixed labels in the
                            // packet-name column.
                            if (rmslist[i].msgType == MsgType.MSG_PCH_RMS)
                            {
                                row[istr] = "XCE";
                            }
                            else
                            {
                                row[istr] = "PLA";
                            }

                            // An RMS row gets a time gap only when the message before it is ASK:
                            // its start minus that ASK's stop, in milliseconds. For example, 1.250
                            // − 1.248 gives 2.
                            if (prevrow != null)
                            {
                                if (prevrow.msgType == MsgType.MSG_ASK)
                                {
                                    if (i > 0)
                                        row[difstr] = (rmslist[i].dStartTime - prevrow.dStopTime) * 1000;
                                }
                            }
                            break;
                        // An ASK row puts its message type in the assertion column. After another
                        // ASK it searches back to the nearest RMS message, stopping before index
                        // 0, and measures the gap from that message's stop; after an RMS message
                        // it measures from that message's stop.
                        case MsgType.MSG_ASK:
                            row[emstr] = rmslist[i].msgType;

                            if (prevrow != null)
                            {
                                if (prevrow.msgType == MsgType.MSG_ASK)
                                {
                                    for (int j = i - 1; j > 0; j--)
                                    {
                                        if (rmslist[j].msgType == MsgType.MSG_PCH_RMS || rmslist[j].msgType == MsgType.MSG_CSEPCH_RMS)
                                        {

                                            row[difstr] = (rmslist[i].dStartTime - rmslist[j].dStopTime) * 1000;
                                            break;

                                        }

                                    }
                                }
                                else
                                {
                                    if (i > 0)
                                        row[difstr] = (rmslist[i].dStartTime - prevrow.dStopTime) * 1000;
                                }
                            }

                            break;
                    }
                    prevrow = rmslist[i];
                }
                // The file name carries the current time in ddMMyy_HHmmss form and is written to
                // the signal directory.
                string filenName = "RMS_data_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");
                string path = FWAppObj.FWHost.DirSignalPath + @"\" + filenName + ".csv";

                FWAppObj.FWHost.DataTableToCsv(csvdata, path);


            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exp);
            }
        }
    }
}
