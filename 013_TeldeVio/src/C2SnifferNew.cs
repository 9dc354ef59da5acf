/*
 * Moves real-time signal chunks from the host's RT data manager into a DataStore used for
 * plotting, and saves, reloads and resets those traces. Initialize loops without end, and each
 * pass runs the manager's ADC decode and then SignalUpdate_Timer_Tick. The tick copies chunks not
 * yet read from the coil, rect and temp stores into a staging list and feeds their channel data to
 * the DataStore. Per-store read counters mark how far each store has been consumed; the reset
 * event and PlotMemoryHandling zero them. SaveTrace and the tick share forceStop and
 * waitForSafeSaver, so a save can halt a running tick and wait for it to finish. When size or
 * packet limits are passed, PlotMemoryHandling saves the trace to a file, resets everything and
 * trims the consumed chunks.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using System.Security.Cryptography;
using System.Data.Common;

namespace TeldeVio
{
    public class C2SnifferNew
    {
        /// <summary>
        /// Staging list filled by each tick from all three RT stores in coil, rect, temp order. It
        /// is flushed into the DataStore and cleared only once its first and last timestamps
        /// differ; otherwise it carries over to the next tick.
        /// </summary>
        private List<RTDataChunk> _dataChunks;
        /// <summary>
        /// Packet count in the host's RTCCLinePktStore above which PlotMemoryHandling saves and
        /// resets, even if the memory estimate is under its limit.
        /// </summary>
        private int _packetlimit = 200000;

        /// <summary>
        /// Index of the next unread chunk in RTDataStore_Rect, and likewise for the coil and temp
        /// counters below. Each tick reads from here up to the count taken at its start, then
        /// stores that count.
        /// </summary>
        private int _signalCounter_rect;
        private int _signalCounter_Coil;
        private int _signalCounter_temp;
        /// <summary>
        /// Counts coil chunks visited across ticks; once it passes 2000, the tick runs
        /// PlotMemoryHandling and zeroes it.
        /// </summary>
        int _signaliterate = 0;
        private DataStore _dataStore = null;
        /// <summary>
        /// Set by SaveTrace to stop the tick at its start and inside its copy loops.
        /// InitilizePlotObjects, Initialize and ResetPlot clear it again.
        /// </summary>
        private bool forceStop = false;
        /// <summary>
        /// Assigned only here; when true, the tick writes each flushed batch to a CSV log before
        /// storing it.
        /// </summary>
        private bool isDebug = false;
        private StreamWriter m_DebugLog = null;
        /// <summary>
        /// Compared by PlotMemoryHandling against the DataStore file size multiplied by the channel
        /// count.
        /// </summary>
        private double PlotMemoryLimit = 500; //Mb
        private int iFilename_iterate = 0;
        public ReadPacketDatafromFile CClinepacketread = null;

        private int _packetCounter = 0;
        public bool ForceStop
        {
            get { return forceStop; }
            set { forceStop = value; }
        }
        /// <summary>
        /// Gates the work in Initialize's loop. PlotMemoryHandling clears it during its
        /// save-and-reset and sets it again afterward.
        /// </summary>
        public bool PlotEnabled = true;
        public List<MeasurementChannels> _measurementChannels;

        /// <summary>
        /// Returns the current store. Init and reset methods replace it with a new instance, so a
        /// reference taken earlier keeps pointing at the old one.
        /// </summary>
        public DataStore GetDataStoreHandle
        {
            get { return _dataStore; }
        }
        private bool enSigUpdateTimer = false;
        /// <summary>
        /// True while a tick is copying; in LogData state, SaveTrace polls it so the save does not
        /// start mid-copy.
        /// </summary>
        bool waitForSafeSaver = false;

        public C2SnifferNew(List<MeasurementChannels> measurementChannels)
        {
            _measurementChannels = measurementChannels;
            // The handler zeroes only the read counters, the packet counter and the staging list;
            // the DataStore and its data are left as they are.
            GRLRTDataManager.ResetSniffer += new GRLRTDataManager.ResetSnifferDelegate(GRLRTDataManager_ResetSniffer);
        }

        /// <summary>
        /// Builds fresh plot objects without starting the update loop; ReloadSavedTrace uses it
        /// when no DataStore exists yet.
        /// </summary>
        public void InitilizePlotObjects()
        {
            forceStop = false;
            _dataStore = new DataStore();
            _dataStore.UpdateChannelList(_measurementChannels);
            _dataChunks = new List<RTDataChunk>();
            CClinepacketread = new ReadPacketDatafromFile();
        }
        public void Initialize()
        {
            forceStop = false;
            _dataStore = new DataStore();
            _dataStore.UpdateChannelList(_measurementChannels);
            _dataChunks = new List<RTDataChunk>();
            CClinepacketread = new ReadPacketDatafromFile();

            // This loop never exits, so the call blocks its thread for good. Each pass pumps the
            // manager's decode and then consumes what it produced.
            while (true)
            {
                if (PlotEnabled)
                {
                    FWAppObj.FWHost.RTDataManager.OnADCDecodeTimerElapsed(null, null);
                    SignalUpdate_Timer_Tick();
                }
            }
        }
        private void GRLRTDataManager_ResetSniffer()
        {
            try
            {
                // With the counters at zero, the next tick reads every store from index 0 again.
                _signalCounter_Coil = 0;
                _signalCounter_rect = 0;
                _signalCounter_temp = 0;
                _packetCounter = 0;
                _dataChunks = new List<RTDataChunk>();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Swaps in a new channel list and replaces the DataStore, staging list and packet reader.
        /// The read counters are not touched, so PlotMemoryHandling rebases them itself after
        /// trimming the stores.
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
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "C2Sniffer-> ResetPlot()" + ex);
            }
        }

        public bool SaveTrace(string strDir, string strFilename, string strCopyfiles = "")
        {
            // Stops the tick; it stays stopped until something clears forceStop, such as
            // ResetPlot.
            forceStop = true;
            // Waits at most 51 polls of 100 ms, about 5.1 s, because iLoop is tested after it is
            // incremented; the wait ends sooner once waitForSafeSaver drops.
            int iLoopcount = 50;
            int iLoop = 0;
            if (FWAppObj.FWHost.HostState == HostState.LogData)
            {
                while (waitForSafeSaver)
                {
                    QIHelper.TimerDelay(100);
                    iLoop++;
                    if (iLoop > iLoopcount)
                    {
                        break;
                    }
                }
            }
            bool SuccessSave = false;
            if (_dataStore != null)
                SuccessSave = _dataStore.SaveTrace(strDir, strFilename, strCopyfiles);
            else
                SuccessSave = false;
            // The CC-line packet store is emptied whether or not the save worked.
            FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Clear();
            return SuccessSave;
        }

        public void ReloadSavedTrace(string strfilename)
        {
            if (_dataStore == null) InitilizePlotObjects();
            string strAnalysis = "";
            bool bPath, bLoadStateSuccess;
            strAnalysis = "";

            if (!FWAppObj.FWHost.isPicoScopeFile)
            {
                _dataStore.LoadTrace(strfilename, out strAnalysis, out bLoadStateSuccess);
                string strFolderLoc = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\Temp\";
                if (strAnalysis != "SUCCESS")
                {
                    //  Load state fail, Clear all data
                    _dataStore.ClearAllData();
                }
                bool bSuccessGatherMemoryDump = false;
                // CC-line packets are read back only when both temp files exist. Otherwise the
                // packet store is cleared so that no earlier packets remain.
                if (File.Exists(strFolderLoc + "pktdata.gpkt") && File.Exists(strFolderLoc + "mdata.gdat"))
                    ReadCClinedatefromFile(1000000, strFolderLoc);
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ReloadSavedTrace->#################### File not Found #######################");
                    FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Clear();
                }
                bSuccessGatherMemoryDump = false;
            }
            else
            {
                string strDataSetTitle;
                _dataStore.LoadPicoScopeTraceFile(strfilename, out strDataSetTitle);
            }
            // Whichever branch ran, a LogData load state is set back to Normal before returning.
            if (_dataStore.CClinePktLoadstate == HostState.LogData)
                _dataStore.CClinePktLoadstate = HostState.Normal;
        }

        private void SignalUpdate_Timer_Tick()
        {
            // While a save is in progress, updates halt here without setting waitForSafeSaver.
            if (forceStop)
                return;
            waitForSafeSaver = true;
            try
            {
                if (FWAppObj.FWHost.RTDataManager == null)
                    return;
                if (FWAppObj.FWHost.RTDataManager.RTDataStore_Coil == null)
                    return;

                List<RTDataChunk> dataStore_Coil = FWAppObj.FWHost.RTDataManager.RTDataStore_Coil;
                List<RTDataChunk> dataStore_rect = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect;
                List<RTDataChunk> dataStore_temp = FWAppObj.FWHost.RTDataManager.RTDataStore_Temp;

                // Counts are taken once here, so chunks appended during this tick are left for the
                // next one.
                int signalChunkCount_Coil = FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Count;
                int signalChunkCount_rect = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Count;
                int signalChunkCount_temp = FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Count;

                // No chunk is consumed until both the rect and coil stores hold at least three
                // chunks.
                if (!SyncPlotInitTime())
                    return;

                if (signalChunkCount_Coil > 0)
                {
                    // Example: a counter of 5 and a count of 8 copy chunks 5, 6 and 7. Null
                    // entries are skipped but still count as read.
                    for (int i = _signalCounter_Coil; i < signalChunkCount_Coil; i++)
                    {
                        _signaliterate++;
                        if (forceStop)
                        {
                            break;
                        }
                        if (dataStore_Coil[i] != null)
                            _dataChunks.Add(dataStore_Coil[i]);
                    }
                }
                if (signalChunkCount_rect > 0)
                {
                    for (int i = _signalCounter_rect; i < signalChunkCount_rect; i++)
                    {
                        if (forceStop)
                        {
                            break;
                        }
                        if (dataStore_rect[i] != null)
                            _dataChunks.Add(dataStore_rect[i]);
                    }
                }
                if (signalChunkCount_temp > 0)
                {
                    for (int i = _signalCounter_temp; i < signalChunkCount_temp; i++)
                    {
                        if (forceStop)
                        {
                            break;
                        }
                        if (dataStore_temp[i] != null)
                            _dataChunks.Add(dataStore_temp[i]); 
                    }
                }
                if (_dataChunks.Count > 0)
                {
                    long lfirstTimeStamp = _dataChunks[0].TimeStamp;
                    double lLastTimestamp = 0;

                    if (_dataChunks.Count > 0)
                        lLastTimestamp = _dataChunks[_dataChunks.Count - 1].TimeStamp;
                    // The first entry is a coil chunk whenever any was staged, and the last comes
                    // from the last non-empty block, so the order is by store, not by time. The
                    // timestamps are whole numbers, so passing 0.1 means they differ by at least
                    // one; a lone chunk never passes and waits for more.
                    if (lLastTimestamp - lfirstTimeStamp > 0.1)
                    {
                        if (isDebug)
                            WriteDatatoCSV(_dataChunks);
                        foreach (var chunk in _dataChunks)
                        {
                            foreach (var rtChannelData in chunk.ChannelInfo)
                            {
                                if (forceStop)
                                {
                                    break;
                                }
                                // Each channel's samples go to the DataStore keyed by channel,
                                // with the chunk's start time and TicksPerSample truncated to
                                // long.
                                _dataStore.AddRawData(rtChannelData.Key, rtChannelData.Value.Data, chunk.TimeStamp, (long)chunk.TicksPerSample);
                            }
                        }
                        _dataChunks.Clear();
                    }
                }
                // Counters move to the counts read at the start, which marks those chunks as
                // consumed.
                _signalCounter_Coil = signalChunkCount_Coil;
                _signalCounter_rect = signalChunkCount_rect;
                _signalCounter_temp = signalChunkCount_temp;

               if(_signaliterate > 2000)
                {
                    // Cleared before PlotMemoryHandling because that method calls SaveTrace on
                    // this same thread, and SaveTrace's wait loop polls this flag.
                    waitForSafeSaver = false;
                    PlotMemoryHandling();
                    _signaliterate = 0;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "C2SnifferNew -> SignalUpdate_Timer_Tick()" + ex);
            }
            waitForSafeSaver = false;
        }

        /// <summary>
        /// Reports whether plotting may start. It returns false while either the rect or the coil
        /// store holds two chunks or fewer, and true once both hold more. On the first sync, with
        /// both counters still zero, it logs the first timestamp of each store before reporting
        /// success. Example: a rect count of 3 and a coil count of 2 give false, and the tick
        /// returns.
        /// </summary>
        public bool SyncPlotInitTime()
        {
            bool success = false;

            if (FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Count > 2 && FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Count > 2)
            {
                if (_signalCounter_rect < 1 && _signalCounter_Coil < 1)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Initial_RTDataStore_React:" + FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.First().TimeStamp.ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Initial_RTDataStore_Coil:" + FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.First().TimeStamp.ToString());
                    

                    int iChunckRef = 0;
                    for (iChunckRef = 0; iChunckRef < 2; iChunckRef++)
                    {
                        if (FWAppObj.FWHost.RTDataManager.RTDataStore_Rect[iChunckRef].TimeStamp > FWAppObj.FWHost.RTDataManager.RTDataStore_Coil[0].TimeStamp)
                        {
                            if (iChunckRef >0)
                            { 
                                // No reason to clear if it is 0.
                                FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.RemoveRange(0, iChunckRef - 1);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "RTDataStore_React:" + FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.First().TimeStamp.ToString());
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "RTDataStore_Coil:" + FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.First().TimeStamp.ToString());
                                success = true;
                                break;
                            }
                            success = true;
                            break;
                        }
                        success = true;
                        break;
                    }
                }
                else success = true;

            }
            return success;
        }

        public bool PlotMemoryHandling()
        {
            bool ret = false;
            string strDir = FWAppObj.FWHost.AppDataFolder + "SignalFiles";
            // Estimated size is the DataStore file size times the channel count; a NaN estimate
            // skips the check.
            double dMemsize = _dataStore.GetCurrentFileSize() * _measurementChannels.Count;

            if (double.IsNaN(dMemsize))
                return ret;
            if (dMemsize > PlotMemoryLimit || FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count > _packetlimit)
            {
                // Example: coil timestamps of 250000000 and 900000000 divide to 2.5 and 9, written
                // as 2.5S and 9S, and become 2_5S and 9S once the dots are replaced below.
                string strSaveFileName = QIHelper.CurrentTestID + "_" +
                DateTime.Now.ToString().Replace('.', '_') + "_" +
                ((double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.First().TimeStamp / 100000000.0)).ToString("#0.####") + "S_" +
                ((double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Last().TimeStamp / 100000000.0)).ToString("#0.####") + "S";
                // These replacements leave no space, dash, dot, colon or slash in the name.
                strSaveFileName = strSaveFileName.Replace(" ", "_");
                strSaveFileName = strSaveFileName.Replace("-", "_");
                strSaveFileName = strSaveFileName.Replace(".", "_");
                strSaveFileName = strSaveFileName.Replace(":", "_");
                strSaveFileName = strSaveFileName.Replace("/", "_");
                SaveTrace(strDir, strSaveFileName, "");
                // The order matters: save first, then reset the manager and the plot, then drop
                // the chunks already consumed from each RT store so that the zeroed counters line
                // up with what remains.
                PlotEnabled = false;
                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                ResetPlot(_measurementChannels);
                FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.RemoveRange(0, _signalCounter_Coil);
                _signalCounter_Coil = 0;
                FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.RemoveRange(0, _signalCounter_rect);
                _signalCounter_rect = 0;
                FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.RemoveRange(0, _signalCounter_temp);
                _signalCounter_temp = 0;
                GC.Collect();
                PlotEnabled = true;
            }
            
            return ret;
        }

        /// <summary>
        /// Only forces a garbage collection; any exception is ignored.
        /// </summary>
        public void PacketMemoryhandle()
        {
            try
            {
               GC.Collect();
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// Needs CClinepacketread, which one of the init or reset methods sets. Empties the packet
        /// store and resets the manager's last message index before the reader refills from the
        /// folder. On failure, the load state goes back to Normal.
        /// </summary>
        public void ReadCClinedatefromFile(int iMsgInd, string strFolderLoc)
        {
            try
            {
                _packetCounter = 0;
                FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Clear();
                FWAppObj.FWHost.RTDataManager.m_lastQImsgIndex = 0;
                CClinepacketread.ReadFile(iMsgInd, strFolderLoc);
            }
            catch (Exception e)
            {
                _dataStore.CClinePktLoadstate = HostState.Normal;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C2SnifferNew:ReadCClinedatefromFile():" + e);
            }
        }

        /// <summary>
        /// The channel list is emptied too, so the store holds no channels until UpdateChannelList
        /// runs again through ResetPlot or an init method.
        /// </summary>
        public void ClearAllPlotData()
        {
            if (_dataStore != null)
            {
                _dataStore.ClearAllData();
                _dataStore.ClearChannelList();
            }
        }

        /// <summary>
        /// Appends a debug dump of the chunks to a per-day CSV under LogFiles, pairing the first
        /// and last channel of each chunk.
        /// </summary>
        public void WriteDatatoCSV(List<RTDataChunk> lstchunk)
        {
            try
            {
                lock (this)
                {
                    // Slashes in the short date are replaced so the date can sit in a file name.
                    string dt = DateTime.Now.ToShortDateString().Replace('/', '_');
                    string CH = "CH0-1";
                    string temp = "";
                    double dtimestamp = 0, preTimestamp = 0;
                    using (m_DebugLog = new StreamWriter(FWAppObj.FWHost.AppDataFolder + "LogFiles\\SnifferDataLog" + dt + ".csv", true))
                    {
                        foreach (RTDataChunk chunk in lstchunk)
                        {
                            dtimestamp = chunk.TimeStamp;
                            // Each chunk gets its own header row naming its first and last channel
                            // keys. A first key of 2 or 3 labels its rows CH2-3; any other key
                            // labels them CH0-1.
                            m_DebugLog.WriteLine("Channel,Timestamp, Timetamp1, Ch" + chunk.ChannelInfo.First().Key.ToString() + ",Ch" + chunk.ChannelInfo.Last().Key.ToString());
                            if (chunk.ChannelInfo.First().Key == 2 || chunk.ChannelInfo.First().Key == 3)
                                CH = "CH2-3";
                            else
                                CH = "CH0-1";
                            // Rows follow the first channel's sample count. Only the first row
                            // fills the Timestamp column, and the third column steps by
                            // TicksPerSample. Example: a TimeStamp of 1000, TicksPerSample of 10
                            // and three samples give 1000, 1010 and 1020.
                            for (int i = 0; i < chunk.ChannelInfo.First().Value.Data.Count; i++)
                            {
                                if (i == 0)
                                    m_DebugLog.WriteLine(CH + "," + dtimestamp.ToString() + "," + dtimestamp.ToString() + "," + chunk.ChannelInfo.First().Value.Data[i].ToString() + "," + chunk.ChannelInfo.Last().Value.Data[i].ToString());
                                else
                                    m_DebugLog.WriteLine(CH + ",," + dtimestamp.ToString() + "," + chunk.ChannelInfo.First().Value.Data[i].ToString() + "," + chunk.ChannelInfo.Last().Value.Data[i].ToString());
                                dtimestamp += chunk.TicksPerSample;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
