/*
 * Holds the per-channel sample streams and decoded packets behind the signal plot, and moves them
 * to and from zipped trace archives. Live capture feeds AddRawData and AddData, which create a
 * DataStream per channel and widen the shared tick range, while the plot reads windows back
 * through the GetDisplay methods. SaveTrace first releases every channel's file handles, then
 * moves the signal, packet, DMA and channel files into an archive, deleting most sources as it
 * goes. LoadTrace and LoadPicoScopeTraceFile extract an archive into a temp folder and rebuild the
 * channels from serialized descriptors plus raw data files. DecodeSignalwithTrace turns an
 * extracted folder into fixed-size chunks for the real-time stores, and a nested binder limits
 * which types the binary formatter may rebuild during those loads.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AppFrameWork;
using PelvoTec.DataPoints;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace PelvoTec
{
    /// <summary>
    /// A single instance keeps the channel streams, the packet table and the combined time range.
    /// The save and load methods empty or refill that state in place rather than replacing the
    /// collections, so a caller holding the object returned by ChannelData or PacketData sees the
    /// change directly.
    /// </summary>
    public class DataStore
    {
        #region Variables
        
        /// <summary>
        /// Channel id to its stream. AddRawData adds entries, the two load methods refill it from
        /// archives, and ClearAllData empties it. The dictionary object is created once in the
        /// constructor and only cleared afterwards, so references handed out by ChannelData stay
        /// valid for the life of the store.
        /// </summary>
        private Dictionary<int, DataStream> _chData = null;
        /// <summary>
        /// Earliest start of the stored data in raw tick units; MinTime multiplies it by
        /// CLOCK_TICK_TIME before returning it.
        /// </summary>
        private long m_MinTimeScale;
        /// <summary>
        /// Latest end in the same tick units. AddRawData raises it to start plus sample count times
        /// interval, and the load methods set it from a loaded channel's buffer.
        /// </summary>
        private long m_MaxTimeScale;
        /// <summary>
        /// 10e-9 is 1e-8 in C# notation. MinTime and MaxTime scale tick counts by it, and
        /// DecodeSignalwithTrace multiplies by 10e7, which is 1e8, to go the other way. Example:
        /// 250000 ticks give 0.0025.
        /// </summary>
        private double CLOCK_TICK_TIME = 10e-9;

        public bool TestApp = false;

        public EventHandler<int> PDmessagefetchEvent = null;
        /// <summary>
        /// Packets keyed by RowIndex when added live through AddData, and by list position after
        /// LoadTrace; enumeration follows key order because the collection is sorted.
        /// </summary>
        public SortedDictionary<int, QIPktData> PacketData = null;

        /// <summary>
        /// Cached list handed out by GetChannelData. UpdateChannelList builds or extends it,
        /// ClearChannelList swaps in an empty one, and the getter itself may overwrite it.
        /// </summary>
        private List<int> _ChannelList = null;

        /// <summary>
        /// Set by the first AddRawData call that carries points, so that call's start time replaces
        /// the initial 0 in m_MinTimeScale instead of being compared with it.
        /// </summary>
        private bool MinTimeSacleUpdated = false;
        /// <summary>
        /// BUSY until a load finishes; the load methods set READY on success and ERROR on any
        /// failure path.
        /// </summary>
        public HostState SignalLoadstate = HostState.BUSY;

        /// <summary>
        /// LoadTrace sets this BUSY when it starts and ERROR on its failure paths;
        /// LoadPicoScopeTraceFile touches it only on failure.
        /// </summary>
        public HostState CClinePktLoadstate = HostState.BUSY;
        #endregion

        #region Public Methods
        /// <summary>
        /// List of channels to be plotted
        /// </summary>
        public List<int> GetChannelData
        {
            // Builds the list on each read and stores it back into _ChannelList, so reading this
            // property also replaces whatever UpdateChannelList had built.
            get
            {
                // With the temperature stream off, the list comes from the channels actually
                // stored in _chData.
                if (!FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable)
                {
                    // While the host is BUSY the cached list is returned as it stands, without
                    // rebuilding it from the dictionary keys.
                    if (FWAppObj.FWHost.HostState == HostState.BUSY)
                        return _ChannelList;

                    // Example: channels added in the order 3, 0, 2 come out as [0, 2, 3] after
                    // Sort.
                    _ChannelList = _chData.Keys.ToList();
                    _ChannelList.Sort();
                    return _ChannelList;
                }
                else
                {
                    // With the temperature stream on, the list is fixed instead of taken from
                    // stored keys: six ids when EnableChannelFiltering loads as true from the
                    // configuration, four ids otherwise.
                    _ChannelList = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableChannelFiltering, false) == true ? new List<int> { 0, 1, 2, 3, 11, 12 } : new List<int> { 2, 3, 11, 12 };
                    return _ChannelList;
                }
            }
        }

        public Dictionary<int, DataStream> ChannelData
        {
            get
            {
                // Returns the live dictionary, not a copy; anything a caller adds or removes
                // changes the store itself.
                return _chData;
            }
        }
 
        #endregion

        #region Constructor/Initializer

        private bool m_StopAddPoints = false;
        /// <summary>
        /// Starts with empty collections and a zero time range; channels appear only through
        /// AddRawData or one of the load methods.
        /// </summary>
        public DataStore()
        {
            try
            {
                _ChannelList = new List<int>();
                _chData = new Dictionary<int, DataStream>();
                PacketData = new SortedDictionary<int, QIPktData>();
                m_MinTimeScale = 0;
                m_MaxTimeScale = 0;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::DataStore Initialize ::" + ex.ToString());
            }
        }


        /// <summary>
        /// Reads the start or end from the channel's first buffer, m_Buffer0. An unknown channel
        /// writes an Info log line and returns 0, so a caller sees 0 both for a missing channel and
        /// for a channel whose buffer starts at 0.
        /// </summary>
        public long GetChannelStartStopTime(bool isStartTime, int ChannelID)
        {
            long returnVal = 0;
            try
            {
                if (_chData.ContainsKey(ChannelID))
                {
                    if (isStartTime)
                        returnVal = _chData[ChannelID].m_Buffer0.StartTime;
                    else
                        returnVal = _chData[ChannelID].m_Buffer0.EndTime;
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, String.Format("Channel {0} data are not available", ChannelID));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, AppFrameWork.StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return returnVal;
        }

        /// <summary>
        /// With no argument the list is rebuilt from configuration and stored channels. With a
        /// list, each MeasurementChannels value is cast to int and appended to the existing
        /// _ChannelList without clearing it, so ClearChannelList is needed first when only the
        /// given channels should remain.
        /// </summary>
        public void UpdateChannelList(List<MeasurementChannels> channels = null)
        {
            try
            {
                if (channels == null)
                {
                    //In case of manual test case execute we need to filter the signal view channels to unavaliable channels
                    //if user wnat to see other channels then he has to switch to admin mode.
                    if (_chData.Keys.Count <= 0)
                    {
                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled || FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable)
                            _ChannelList = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableChannelFiltering, false) == true ? new List<int> { 0, 1, 2, 3, 11, 12 } : new List<int> { 2, 3, 11, 12 };
                        else
                            _ChannelList = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableChannelFiltering, false) == true ? new List<int> { 0, 1, 2, 3 } : new List<int> { 2, 3 };
                    }
                    else
                    {
                        //if user change the mode even after test execution to admin 
                        //Then we are adding com all the channels
                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            // Temperature data enabled: the same fixed ids as the getter uses;
                            // otherwise every stored channel id, sorted ascending.
                            _ChannelList = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableChannelFiltering, false) == true ? new List<int> { 0, 1, 2, 3, 11, 12 } : new List<int> { 2, 3, 11, 12 };
                        }
                        else
                        {
                            _ChannelList = _chData.Keys.ToList();
                            _ChannelList.Sort();
                        }
                    }
                }
                else
                {
                    // An empty list is replaced by a default set of four channels with filtering
                    // enabled, or two without it.
                    if (channels.Count <= 0)
                        channels = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableChannelFiltering, false) == true ? new List<MeasurementChannels> { MeasurementChannels.COIL, MeasurementChannels.RECT, MeasurementChannels.V_BRA, MeasurementChannels.I_BRA } : new List<MeasurementChannels> { MeasurementChannels.V_BRA, MeasurementChannels.I_BRA };
                    else
                    {
                        //in case of disbaled filteris is enbled with adc signal selected
                        //we are adding COIL, RECT channle to plot
                        if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableChannelFiltering, false) == true)
                        {
                            if (!channels.Contains(MeasurementChannels.COIL))
                            {
                                channels.Add(MeasurementChannels.COIL);
                                channels.Add(MeasurementChannels.RECT);
                            }
                        }
                    }
                    // Appends without a duplicate check, so calling twice with the same list
                    // stores each id twice.
                    for (int x = 0; x < channels.Count; x++)
                    {
                        _ChannelList.Add((int)channels[x]);
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::DataStore UpdateChannelList ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Replaces the list with a new empty one; a list object handed out earlier by
        /// GetChannelData keeps its old contents.
        /// </summary>
        public void ClearChannelList()
        {
            _ChannelList = new List<int>();
        }


        /// <summary>
        /// Nothing is stored unless PlotHelper.IsLiveUpdate is set. SortedDictionary.Add throws on
        /// a RowIndex already present, and with no catch here the exception reaches the caller
        /// after the earlier packets of the list have already been added.
        /// </summary>
        public void AddData(List<QIPktData> cclinePktDatas)
        {
            if (!PlotHelper.IsLiveUpdate)
                return;

            for (int x = 0; x < cclinePktDatas.Count; x++)
                PacketData.Add(cclinePktDatas[x].RowIndex, cclinePktDatas[x]);
        }

        /// <summary>
        /// Single-packet form with the same live-update gate and the same rule that RowIndex must
        /// not already be in the table.
        /// </summary>
        public void AddData(QIPktData cclinePktData)
        {
            if (!PlotHelper.IsLiveUpdate)
                return;
         
           PacketData.Add(cclinePktData.RowIndex, cclinePktData);
        }

        public void ClearPacketData()
        {
            // Empties only the packet table; channel streams and the time range are untouched.
            PacketData.Clear();
        }

        /// <summary>
        /// Save the time and values to a file at the specified location
        /// </summary>
        /// <param name="folderName">Folder to save the file</param>
        public bool SaveTrace(string folderName, string toBeSavedFileName, string strCopyfiles = "")
        {
            // Returns true when no exception escapes the outer try. Individual files that cannot
            // be added are logged and skipped, so true does not mean every file reached the
            // archive.
            bool retVal = false;
            ZipArchive zipArchive = null;
            try
            {
                // Raised for the whole save and lowered after the catch block, so it is cleared on
                // both success and failure.
                m_StopAddPoints = true;
                
                // Ensure all DataStream file handles are closed before file operations
                EnsureDataStreamFileHandlesReleased();
                
                // The folder is created if missing; the second Exists check guards the rest of the
                // work in case no directory resulted.
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }
                if (Directory.Exists(folderName))
                {
                    // Example: folder out\ and name run1: TrimEnd drops the trailing backslash and
                    // one is added back, giving out\run1, then the trace extension is appended.
                    // The extension comparison is case-sensitive, so a name ending in an
                    // upper-case form of it gets a second extension added.
                    string fileName = folderName.TrimEnd('\\') + "\\" + toBeSavedFileName;
                    if (Path.GetExtension(fileName) != ".grltrace")
                    {
                        fileName += ".grltrace";
                    }
                    // An existing archive is removed first because ZipFile.Open in Create mode
                    // refuses an existing file; if this delete fails, the error is swallowed, Open
                    // then throws and the outer catch returns false.
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch (Exception)
                        { }
                    }
                    // Everything up to the channel files goes into this first archive; the
                    // high-sample files get a separate archive further down.
                    using (zipArchive = ZipFile.Open(fileName, ZipArchiveMode.Create))
                    {
                        // BinaryFormatter writes each channel's DataStream as the _DS.bin entry
                        // that LoadTrace later reads back through TraceEntryBinder.
                        IFormatter formatter = new BinaryFormatter();



                        //Save calibration information
                        string dataFile = FWAppObj.FWHost.AppDataFolder + "SignalFiles";
                        // A calibration JSON named after the trace and kept in SignalFiles is
                        // moved into the archive when present; zipSourceToDestination deletes the
                        // source after adding it.
                        if (File.Exists(dataFile + "\\" + toBeSavedFileName + ".json"))
                        {
                            string CalibrationFileDestin = dataFile + "\\" + toBeSavedFileName + ".json";
                            zipSourceToDestination(zipArchive, CalibrationFileDestin);
                        }

                        //SignalData
                        if (strCopyfiles == "")
                        {
                            // An empty strCopyfiles selects the normal save of the working files,
                            // starting with mdata.gdat and pktdata.gpkt; a folder path instead
                            // archives the files of that folder unchanged in the else branch
                            // below.
                            string sPth = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
                            if (File.Exists(sPth))
                            {
                                zipSourceToDestination(zipArchive, sPth);
                            }
                            string sPktPth = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
                            if (File.Exists(sPktPth))
                            {
                                zipSourceToDestination(zipArchive, sPktPth);
                            }

                            //QiStackPacket
                            string qiPktPth = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\QIpktsRaw.log";
                            // The raw Qi packet log is moved in from SignalFiles when it exists.
                            if (File.Exists(qiPktPth))
                            {
                                zipSourceToDestination(zipArchive, qiPktPth);
                            }
                            // The payload and header files come from DirSignalPath rather than the
                            // SignalFiles folder under AppDataFolder.
                            string qiPktPayloadPth = FWAppObj.FWHost.DirSignalPath + "//QIpktPayload.bin";
                            if (File.Exists(qiPktPayloadPth))
                            {
                                zipSourceToDestination(zipArchive, qiPktPayloadPth);
                            }
                            string qiPktHeaderPth = FWAppObj.FWHost.DirSignalPath + "//QIpktHeader.bin";
                            if (File.Exists(qiPktHeaderPth))
                            {
                                zipSourceToDestination(zipArchive, qiPktHeaderPth);
                            }

                            //==>DMA3 resource file saving                        
                            string _DMA3FileName = folderName + "\\" + AppController.DMA3Filename + "_DMA3.log";
                            // The DMA3 log is named from AppController.DMA3Filename. It is added
                            // but not deleted, and the name is cleared after a successful add, so
                            // a later save looks for a file named only _DMA3.log in the folder.
                            if (File.Exists(_DMA3FileName))
                            {
                                bool fileAccessSuccess = false;
                                int retryCount = 0;
                                const int maxRetries = 3;

                                // Retry pattern used throughout this method: only an IOException
                                // whose message mentions use by another process is retried,
                                // waiting 100 ms times the attempt count, so three attempts are
                                // spaced 0, 100 and 200 ms apart. Any other exception is logged
                                // and ends the attempts for this file at once.
                                while (!fileAccessSuccess && retryCount < maxRetries)
                                {
                                    try
                                    {
                                        if (retryCount > 0)
                                        {
                                            System.Threading.Thread.Sleep(100 * retryCount);
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Retrying DMA3 file {_DMA3FileName}, attempt {retryCount + 1}");
                                        }
                                        
                                        // Adds a copy of the file as an entry named by its bare
                                        // file name; CreateEntryFromFile leaves the source on
                                        // disk.
                                        zipArchive.CreateEntryFromFile(_DMA3FileName, Path.GetFileName(_DMA3FileName));
                                        fileAccessSuccess = true;
                                        AppController.DMA3Filename = "";
                                    }
                                    catch (IOException ioEx) when (ioEx.Message.Contains("being used by another process"))
                                    {
                                        retryCount++;
                                        if (retryCount >= maxRetries)
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx));
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                                        break;
                                    }
                                }
                            }
                            // Moves the DMA header files, today's sniffer log and the ADC chunk
                            // and coil/rect CSV files from the signal folder into the archive.
                            DMADatabinFile(zipArchive);
                            // Eye captures, the MemBank file and the frame details file are
                            // archived only in Admin and Tester_MFG modes.
                            if (FWAppObj.FWHost.AppMode == AppModule.Admin || FWAppObj.FWHost.AppMode == AppModule.Tester_MFG)
                            {
                                DirectoryInfo tptDataFiles = new DirectoryInfo(folderName);
                                FileInfo[] files = tptDataFiles.GetFiles();
                                foreach (FileInfo file in files)
                                {
                                    // Any file in the save folder whose name contains _EYE.bin is
                                    // added and then deleted; UpdateMPPTPTDMA3Chunk later looks
                                    // for _EYE.bin names in the extracted folder.
                                    if (file.Name.Contains("_EYE.bin"))
                                    {
                                        string toBeAddedFile = folderName + "\\" + file.Name;
                                        bool fileAccessSuccess = false;
                                        int retryCount = 0;
                                        const int maxRetries = 3;

                                        while (!fileAccessSuccess && retryCount < maxRetries)
                                        {
                                            try
                                            {
                                                if (retryCount > 0)
                                                {
                                                    System.Threading.Thread.Sleep(100 * retryCount);
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Retrying Eye file {toBeAddedFile}, attempt {retryCount + 1}");
                                                }

                                                zipArchive.CreateEntryFromFile(toBeAddedFile, file.Name);
                                                fileAccessSuccess = true;
                                                File.Delete(toBeAddedFile);
                                            }
                                            catch (IOException ioEx) when (ioEx.Message.Contains("being used by another process"))
                                            {
                                                retryCount++;
                                                if (retryCount >= maxRetries)
                                                {
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx));
                                                    break;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Joined without a separator, so the MemBank file is found only
                                // when folderName ends with a path separator; the same holds for
                                // the frame details file below.
                                string memBank_Path = folderName + "MemBankData.bin";
                                if (File.Exists(memBank_Path))
                                {
                                    zipSourceToDestination(zipArchive, memBank_Path);
                                }
                                string frameDetails_Path = folderName + "FramDetails.bin";
                                if (File.Exists(frameDetails_Path))
                                {
                                    zipSourceToDestination(zipArchive, frameDetails_Path);
                                }
                            }

                            // Full channel save runs outside simple mode, and in simple mode only
                            // for the test names listed in NonCtsTestListToSaveTrace; otherwise
                            // the else branch archives just the raw channel files.
                            if (!FWAppObj.FWHost.isSimpleMode || NonCtsTestListToSaveTrace(toBeSavedFileName))
                            {
                                foreach (int chId in _chData.Keys)
                                {
                                    DataStream channelData = _chData[chId];
                                    // The stream is closed before its descriptor is serialized and
                                    // its raw file is read into the archive.
                                    channelData.Close();
                                    // The host's full MemBank list is attached to every channel
                                    // before serialization; LoadTrace copies it back to the host
                                    // from this property in Diagnosis and Admin modes.
                                    channelData.MemBank_MPPAllChannels = FWAppObj.FWHost.RTDataManager.m_MemBank_MPP;
                                    string chFileName = channelData.RawFileName;
                                    if (File.Exists(chFileName))
                                    {
                                        // Example: channel 2 is serialized to 2_DS.bin in the save
                                        // folder; the number before the first underscore is what
                                        // LoadTrace parses back as the channel id.
                                        string chDateFile = folderName + "\\" + chId.ToString() + "_DS.bin";
                                        using (Stream stream = new FileStream(chDateFile, FileMode.Create, FileAccess.ReadWrite))
                                        {
                                            formatter.Serialize(stream, channelData);
                                            stream.Flush();
                                            stream.Close();
                                        }

                                        try
                                        {
                                            zipArchive.CreateEntryFromFile(chDateFile, Path.GetFileName(chDateFile));
                                            // The descriptor is deleted from the folder once its
                                            // entry exists in the archive.
                                            File.Delete(chDateFile);
                                            string strFileName = Path.GetFileName(chFileName);
                                            // The raw entry is named id_DF_ plus the raw file
                                            // name; a raw file ch_2.bin becomes 2_DF_ch_2.bin,
                                            // which LoadTrace finds by searching 2_DF_ch_2 with
                                            // the extension stripped.
                                            string dataFileName = chId.ToString() + "_DF_" + strFileName;

                                            // Retry with longer delays for IO conflicts
                                            bool fileAccessSuccess = false;
                                            int retryCount = 0;
                                            // Raw channel files get five attempts instead of
                                            // three, with waits of 100, 200, 300 and 400 ms before
                                            // the later ones, and each conflict below the limit is
                                            // logged with its count.
                                            const int maxRetries = 5;
                                            
                                            while (!fileAccessSuccess && retryCount < maxRetries)
                                            {
                                                try
                                                {
                                                    if (retryCount > 0)
                                                    {
                                                        System.Threading.Thread.Sleep(100 * retryCount); // Backoff delay
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                                            string.Format("Retrying CreateEntryFromFile for {0}, attempt {1}", chFileName, retryCount + 1));
                                                    }
                                                    
                                                    zipArchive.CreateEntryFromFile(chFileName, dataFileName);
                                                    fileAccessSuccess = true;
                                                    // The raw file is deleted only after its entry was
                                                    // created.
                                                    File.Delete(chFileName);
                                                }
                                                catch (IOException ioEx) when (ioEx.Message.Contains("being used by another process"))
                                                {
                                                    retryCount++;
                                                    if (retryCount >= maxRetries)
                                                    {
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx));
                                                        break;
                                                    }
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                                        string.Format("File access conflict for {0}, retry {1}/{2}: {3}", chFileName, retryCount, maxRetries, ioEx.Message));
                                                }
                                                catch (Exception ex)
                                                {
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                                                    break;
                                                }
                                            }
                                            
                                            // Reached after five conflicts or after any other
                                            // error; the loop then moves on to the next channel.
                                            if (!fileAccessSuccess)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                                    string.Format("Failed to add {0} to zip after {1} attempts", chFileName, maxRetries));
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                                        }
                                    }
                                    else
                                    {
                                        // A missing raw file is logged at Info and the channel is
                                        // skipped, although its descriptor was already written and
                                        // archived above.
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(null) + " File Not Found: " + chFileName);
                                    }
                                }
                            }
                            else
                            {
                                // Simple-mode branch: no _DS.bin descriptors are written, only raw
                                // files. LoadTrace builds channels from descriptors alone, so an
                                // archive from this branch yields no channels through LoadTrace.
                                foreach (int chId in _chData.Keys)
                                {
                                    try
                                    {
                                        DataStream channelData = _chData[chId];
                                        channelData.Close();
                                        // The raw path is rebuilt from the folder and the id
                                        // rather than read from RawFileName, joined without a
                                        // separator, so folderName must end with one. Example:
                                        // folder out\ and channel 3 give out\ch_3.bin, stored as
                                        // 3_DF_ch_3.bin.
                                        string chFileName = folderName + "ch_" + chId.ToString() + ".bin";
                                        if (File.Exists(chFileName))
                                        {
                                            string strFileName = Path.GetFileName(chFileName);
                                            string dataFileName = chId.ToString() + "_DF_" + strFileName;

                                            // Retry with longer delays for IO conflicts
                                            bool fileAccessSuccess = false;
                                            int retryCount = 0;
                                            const int maxRetries = 5;
                                            
                                            while (!fileAccessSuccess && retryCount < maxRetries)
                                            {
                                                try
                                                {
                                                    if (retryCount > 0)
                                                    {
                                                        System.Threading.Thread.Sleep(100 * retryCount); // Backoff delay
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                                            string.Format("Retrying CreateEntryFromFile for {0}, attempt {1}", chFileName, retryCount + 1));
                                                    }
                                                    
                                                    zipArchive.CreateEntryFromFile(chFileName, dataFileName);
                                                    fileAccessSuccess = true;
                                                    File.Delete(chFileName);
                                                }
                                                catch (IOException ioEx) when (ioEx.Message.Contains("being used by another process"))
                                                {
                                                    retryCount++;
                                                    if (retryCount >= maxRetries)
                                                    {
                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx));
                                                        break;
                                                    }
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                                        string.Format("File access conflict for {0}, retry {1}/{2}: {3}", chFileName, retryCount, maxRetries, ioEx.Message));
                                                }
                                                catch (Exception ex)
                                                {
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                                                    break;
                                                }
                                            }
                                            
                                            if (!fileAccessSuccess)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                                    string.Format("Failed to add {0} to zip after {1} attempts", chFileName, maxRetries));
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Copy mode: every file directly inside strCopyfiles is added under
                            // its own name and left in place; Directory.GetFiles without options
                            // does not descend into subfolders.
                            string[] strCopysourceFileNames = Directory.GetFiles(strCopyfiles);
                            try
                            {
                                for (int i = 0; i < strCopysourceFileNames.Length; i++)
                                {
                                    bool fileAccessSuccess = false;
                                    int retryCount = 0;
                                    const int maxRetries = 3;

                                    while (!fileAccessSuccess && retryCount < maxRetries)
                                    {
                                        try
                                        {
                                            if (retryCount > 0)
                                            {
                                                System.Threading.Thread.Sleep(100 * retryCount);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                                    string.Format("Retrying copy file {0}, attempt {1}", strCopysourceFileNames[i], retryCount + 1));
                                            }
                                            
                                            zipArchive.CreateEntryFromFile(strCopysourceFileNames[i], Path.GetFileName(strCopysourceFileNames[i]));
                                            fileAccessSuccess = true;
                                        }
                                        catch (IOException ioEx) when (ioEx.Message.Contains("being used by another process"))
                                        {
                                            retryCount++;
                                            if (retryCount >= maxRetries)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx));
                                                break;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));

                            }
                        }
                        // Disposing writes the archive's central directory and closes the file
                        // before the high-sample check runs; the using block's own Dispose
                        // afterwards finds the archive already disposed.
                        zipArchive.Dispose();
                    }
                    // A second archive is written only when the folder holds both kinds of
                    // high-sample files. Its name appends HighsampleCapture to the trace name:
                    // run1 gives run1HighsampleCapture plus the trace extension.
                    string[] picoSourceFileNames = Directory.GetFiles(folderName, "*PS_Ch*");
                    string[] picochSourceFileNames = Directory.GetFiles(folderName, "*_PS_S*");
                    if (picoSourceFileNames.Length > 0 && picochSourceFileNames.Length > 0)
                    {
                        fileName = folderName + "\\" + toBeSavedFileName + "HighsampleCapture.grltrace";
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                        using (zipArchive = ZipFile.Open(fileName, ZipArchiveMode.Create))
                        {
                            IFormatter formatter = new BinaryFormatter();
                            // Raw high-sample files matching *PS_Ch_R* are moved first, then the
                            // *_PS_S* descriptor files; LoadPicoScopeTraceFile reads both back by
                            // these same patterns.
                            string[] picosourceFileNames = Directory.GetFiles(folderName, "*PS_Ch_R*");

                            foreach (string scopes in picosourceFileNames)
                            {
                                if (File.Exists(scopes))
                                {
                                    bool fileAccessSuccess = false;
                                    int retryCount = 0;
                                    const int maxRetries = 3;

                                    while (!fileAccessSuccess && retryCount < maxRetries)
                                    {
                                        try
                                        {
                                            if (retryCount > 0)
                                            {
                                                System.Threading.Thread.Sleep(100 * retryCount);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                                    string.Format("Retrying PicoScope file {0}, attempt {1}", scopes, retryCount + 1));
                                            }
                                            
                                            zipArchive.CreateEntryFromFile(scopes, Path.GetFileName(scopes));
                                            fileAccessSuccess = true;
                                            File.Delete(scopes);
                                        }
                                        catch (IOException ioEx) when (ioEx.Message.Contains("being used by another process"))
                                        {
                                            retryCount++;
                                            if (retryCount >= maxRetries)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx));
                                                break;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                                            break;
                                        }
                                    }
                                }
                            }

                            // Second pass over the descriptor files, with the same three-attempt
                            // retry and delete-after-add as the raw pass.
                            picosourceFileNames = Directory.GetFiles(folderName, "*_PS_S*");
                            foreach (string scopes in picosourceFileNames)
                            {
                                if (File.Exists(scopes))
                                {
                                    bool fileAccessSuccess = false;
                                    int retryCount = 0;
                                    const int maxRetries = 3;

                                    while (!fileAccessSuccess && retryCount < maxRetries)
                                    {
                                        try
                                        {
                                            if (retryCount > 0)
                                            {
                                                System.Threading.Thread.Sleep(100 * retryCount);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                                    string.Format("Retrying PicoScope file {0}, attempt {1}", scopes, retryCount + 1));
                                            }
                                            
                                            zipArchive.CreateEntryFromFile(scopes, Path.GetFileName(scopes));
                                            fileAccessSuccess = true;
                                            File.Delete(scopes);
                                        }
                                        catch (IOException ioEx) when (ioEx.Message.Contains("being used by another process"))
                                        {
                                            retryCount++;
                                            if (retryCount >= maxRetries)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx));
                                                break;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                                            break;
                                        }
                                    }
                                }
                            }
                            zipArchive.Dispose();
                        }
                    }
                    // Every channel's file buffer is reset once both archives are written.
                    foreach (KeyValuePair<int, DataStream> chData in _chData)
                    {
                        chData.Value.m_Buffer0.ResetFileBuffer();
                    }
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                // If the archive was open when an exception escaped, it is disposed here so its
                // file is closed before the method returns false.
                if (zipArchive != null)
                    zipArchive.Dispose();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::DataStore SaveTrace ::" + ex.ToString());
                retVal = false;
            }
            m_StopAddPoints = false;

            return retVal;
        }

        /// <summary>
        /// Exrta file copy from trase.
        /// </summary>
        private void UpdateTPTCustomFiles(ZipArchive zArchive)
        {
            // Moves ScatterPlot.png from the signal folder into the given archive when it exists;
            // zipSourceToDestination deletes the source afterwards.
            string strfile = FWAppObj.FWHost.DirSignalPath + "//ScatterPlot.png";
            if (File.Exists(strfile))
            {
                zipSourceToDestination(zArchive, strfile);
            }
        }

        /// <summary>
        /// adding Bin file for DMA0 to DMA3 to zip before saving trace.
        /// even after deliver update if file still in binary dma file can decode.
        /// </summary>
        /// <param name="zArchive">zip arhive </param>
        private void DMADatabinFile(ZipArchive zArchive)
        {
            try
            {
                // Each of the four DMA header files is moved into the archive if present; a
                // missing one is skipped without a log.
                string strfileName = FWAppObj.FWHost.DirSignalPath + "//TPR_DMA0_Header_Data.bin";
                if (File.Exists(strfileName))
                {
                    zipSourceToDestination(zArchive, strfileName);
                }

                string strfileName1 = FWAppObj.FWHost.DirSignalPath + "//TPR_DMA1_Header_Data.bin";
                if (File.Exists(strfileName1))
                {
                    zipSourceToDestination(zArchive, strfileName1);
                }

                string strfileName2 = FWAppObj.FWHost.DirSignalPath + "//TPR_DMA2_Header_Data.bin";
                if (File.Exists(strfileName2))
                {
                    zipSourceToDestination(zArchive, strfileName2);
                }

                string strfileName3 = FWAppObj.FWHost.DirSignalPath + "//TPR_DMA3_Header_Data.bin";
                if (File.Exists(strfileName3))
                {
                    zipSourceToDestination(zArchive, strfileName3);
                }

                // The sniffer log name carries the current short date with slashes replaced by
                // underscores, since a slash cannot be part of a file name; only the log of the
                // current date is picked up.
                string dateStr = DateTime.Now.ToShortDateString().Replace('/', '_');
                string strfilelog = FWAppObj.FWHost.AppDataFolder + "LogFiles\\SnifferDataLog" + dateStr + ".csv";
                if (File.Exists(strfilelog))
                {
                    zipSourceToDestination(zArchive, strfilelog);
                }

                //Coil and Rect csv files
                if (FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Count > 0 || FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Count > 0)
                {
                    // With CSV tool mode on and coil or rect chunks in memory, the stores are
                    // first written as CoilData_<ch>.csv and RectData_<ch>.csv so the scan below
                    // moves them into the archive; the prefix is joined to DirSignalPath without a
                    // separator.
                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CSVToolMode))
                    {
                        WriteDataToCSV(FWAppObj.FWHost.DirSignalPath + "CoilData", FWAppObj.FWHost.RTDataManager.RTDataStore_Coil);
                        WriteDataToCSV(FWAppObj.FWHost.DirSignalPath + "RectData", FWAppObj.FWHost.RTDataManager.RTDataStore_Rect);
                    }
                }

                // Name fragments matched by Contains: the first two select .bin files and the last
                // two select .csv files, with extensions compared case-insensitively. Example:
                // DMA2_DC_ADC_Chunk_5.bin and CoilData_0.csv are moved, CoilData_0.bin is not.
                List<string> datafileName = new List<string>() { "DMA1_AC_ADC_Chunk", "DMA2_DC_ADC_Chunk", "CoilData", "RectData" };
                string[] sourceFileNames = Directory.GetFiles(FWAppObj.FWHost.DirSignalPath);
                foreach (var file in sourceFileNames)
                {
                    FileInfo fileinfo = new FileInfo(file);

                    if ((fileinfo.Name.Contains(datafileName[0]) || fileinfo.Name.Contains(datafileName[1])) &&
                        fileinfo.Extension.Equals(".bin", StringComparison.OrdinalIgnoreCase))
                    {
                        zipSourceToDestination(zArchive, fileinfo.FullName);
                    }
                    else if ((fileinfo.Name.Contains(datafileName[2]) || fileinfo.Name.Contains(datafileName[3])) &&
                        fileinfo.Extension.Equals(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        zipSourceToDestination(zArchive, fileinfo.FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        ///  call back zip file call to move file to Trace file.
        /// </summary>
        /// <param name="zipArchive"></param>
        /// <param name="FileToBeIn"></param>
        private void zipSourceToDestination(ZipArchive zipArchive, string FileToBeIn)
        {
            // Moves one file into the archive under its bare file name and deletes the source.
            // Only the in-use IOException is retried, up to three attempts with waits of 100 and
            // 200 ms; any other exception, such as a missing file, ends the attempts at once.
            bool fileAccessSuccess = false;
            int retryCount = 0;
            const int maxRetries = 3;

            while (!fileAccessSuccess && retryCount < maxRetries)
            {
                try
                {
                    if (retryCount > 0)
                    {
                        System.Threading.Thread.Sleep(100 * retryCount);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                            string.Format("Retrying zipSourceToDestination for {0}, attempt {1}", FileToBeIn, retryCount + 1));
                    }
                    
                    zipArchive.CreateEntryFromFile(FileToBeIn, Path.GetFileName(FileToBeIn));
                    File.Delete(FileToBeIn);
                    fileAccessSuccess = true;
                }
                catch (IOException ioEx) when (ioEx.Message.Contains("being used by another process"))
                {
                    retryCount++;
                    if (retryCount >= maxRetries)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ioEx));
                        break;
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                        string.Format("File access conflict for {0}, retry {1}/{2}: {3}", FileToBeIn, retryCount, maxRetries, ioEx.Message));
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                    break;
                }
            }
            
            // Logged for both kinds of failure; the caller is not told, and SaveTrace carries on
            // with the next file.
            if (!fileAccessSuccess)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                    string.Format("Failed to move {0} to Trace after {1} attempts", FileToBeIn, maxRetries));
            }
        }

        /// <summary>
        /// List of testcase not saved trace.
        /// </summary>
        /// <param name="testcaseName">testcaseName</param>
        /// <returns>bool</returns>
        public bool NonCtsTestListToSaveTrace(string testcaseName)
        {
            // Exact, case-sensitive match against five test names; a true result makes SaveTrace
            // write full channel descriptors even in simple mode.
            bool returnVal = false;

            List<string> testCaseList = new List<string>()
            {
                { "QiSignalCapture" },
                { "GetCoilOptimumPosition" },
                {"FODtestCaseManualExecution" },
                {"Read Certificate" },
                {"ReadCapabilities" }
            };
            if (testCaseList.Contains(testcaseName))
                returnVal = true;

            return returnVal;
        }


        /// <summary>
        /// Load the time and values from a file at the specified location
        /// </summary>
        /// <param name="fileName">Path to load the file</param>
        public bool LoadTrace(string fileName, out string errorMsg,out bool IsCClinebin)
        {
            // Returns false with errorMsg set for a wrong extension or a missing file, for any
            // channel whose raw data fails to load while the other channels are still kept, and on
            // any exception, where errorMsg is replaced by a generic message. IsCClinebin reports
            // whether the archive held a packet list.
            bool retVal = true;
            IsCClinebin = false;
            try
            {

                // Both states go BUSY before any work, so readers of the states can tell a load is
                // running.
                SignalLoadstate = HostState.BUSY;
                CClinePktLoadstate = HostState.BUSY;
                errorMsg = "SUCCESS";
                m_StopAddPoints = true;
                string extvalue = Path.GetExtension(fileName);
                // Exact, case-sensitive extension check; a file with another extension is refused
                // before the temp folder or channels are touched.
                if (extvalue != ".grltrace")
                {
                    errorMsg = "Not a valid file";
                    SignalLoadstate = HostState.ERROR;
                    CClinePktLoadstate = HostState.ERROR;
                    return false;
                }

                string strTempFolder = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";
                // Channel buffers are closed before the temp folder is wiped and refilled.
                CloseFileSteamer();
                if (Directory.Exists(strTempFolder))
                {
                    // The previous extraction is removed recursively; this happens before the
                    // archive's existence is checked, so even a missing file clears it.
                    Directory.Delete(strTempFolder, true);
                }

                Directory.CreateDirectory(strTempFolder);

                if (!File.Exists(fileName))
                {
                    errorMsg = "File Not Found: " + fileName;
                    SignalLoadstate = HostState.ERROR;
                    CClinePktLoadstate = HostState.ERROR;
                    return false;
                }

                StatusWindow.UpdateTestStepStatus("File extraction: 20 %");

                using (ZipArchive zipArchive = ZipFile.Open(fileName, ZipArchiveMode.Read))
                {
                    // The folder just created is empty and is deleted again so ExtractToDirectory
                    // creates it itself; ExtractToDirectory throws when a target file already
                    // exists, which the emptied folder rules out.
                    if (Directory.Exists(strTempFolder))
                        Directory.Delete(strTempFolder);
                    zipArchive.ExtractToDirectory(strTempFolder);
                }
                if (Directory.Exists(strTempFolder))
                {
                    // CClineData.bin, when present, holds the serialized packet list.
                    string pktFilename = strTempFolder + "\\CClineData.bin";
                    // The binder makes deserialization throw SerializationException for any type
                    // outside TraceEntryBinder's set, and the outer catch turns that into the
                    // generic error.
                    IFormatter formatter = new BinaryFormatter { Binder = new TraceEntryBinder() };
                    StatusWindow.UpdateTestStepStatus("Packet header decode : 25%");

                    if (File.Exists(pktFilename))
                    {
                        IsCClinebin = true;
                        using (Stream stream = new FileStream(pktFilename, FileMode.Open, FileAccess.Read))
                        {
                            // Packets are re-keyed by list position 0, 1, 2 and so on, rather than
                            // by RowIndex as AddData does.
                            List<QIPktData> pktData = (List<QIPktData>)formatter.Deserialize(stream);
                            PacketData.Clear();
                            for (int i = 0; i < pktData.Count; i++) {
                                if (!PacketData.ContainsKey(i))
                                    PacketData.Add(i, pktData[i]);
                            }
                            // After a packet list is loaded, the working mdata.gdat and
                            // pktdata.gpkt files are deleted, so a later SaveTrace does not find
                            // them to archive.
                            string _strmdata = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";
                            string _strpktdata = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";
                            if (File.Exists(_strmdata))
                                File.Delete(_strmdata);

                            if (File.Exists(_strpktdata))
                                File.Delete(_strpktdata);
                        }
                    }
                    else
                    {
                        PacketData.Clear();
                    }

                    // Channels are cleared in place before rebuilding, keeping the dictionary
                    // object that ChannelData returns.
                    _chData.Clear();
                    StatusWindow.UpdateTestStepStatus("Signal decode : 30%");

                    // Descriptors (*_DS.bin) and raw files (*_DF_*) are listed once and matched by
                    // name for each channel.
                    string[] dsSourceFileNames = Directory.GetFiles(strTempFolder, "*_DS.bin");
                    string[] dsSourceDataFileNames = Directory.GetFiles(strTempFolder, "*_DF_*");

                    foreach (string ds in dsSourceFileNames)
                    {
                        string strFileName = Path.GetFileName(ds);
                        // Example: 12_DS.bin splits into 12 and DS.bin, and 12 parses as the
                        // channel id; a file whose prefix is not a number is skipped.
                        string[] strChannleNo = strFileName.Split('_');

                        int _strchNo = -1;
                        bool _flag = Int32.TryParse(strChannleNo[0], out _strchNo);
                        if (_flag)
                        {
                            using (Stream stream = new FileStream(ds, FileMode.Open, FileAccess.Read))
                            {
                                using (DataStream channelData = (DataStream)formatter.Deserialize(stream))
                                {
                                    // Looks for 12_DF_ch_12 with the extension ignored; when
                                    // nothing matches, an empty path is passed and the stream's
                                    // own LoadTrace decides the result.
                                    string dataFileName = GetRawDataFile(dsSourceDataFileNames, strChannleNo[0] + "_DF_ch_" + strChannleNo[0]);
                                    // A failed channel load sets the return to false and appends a
                                    // line to errorMsg, but the loop continues with the remaining
                                    // descriptors.
                                    _flag = channelData.LoadTrace(dataFileName);
                                    if (_flag)
                                    {
                                        _chData.Add(_strchNo, channelData);
                                    }
                                    else
                                    {
                                        retVal = false;
                                        errorMsg += "\n Channel " + _strchNo.ToString() + " unable to load the file";
                                    }
                                }
                            }
                        }
                    }

                    // In Admin mode, eye data in the archive is decoded when DMA3 decoding is
                    // enabled or the MPPTPTFileTest property is set.
                    if (FWAppObj.FWHost.AppMode == AppModule.Admin)
                    {
                        if (AppController.enableToDecodeDMA3Data || FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.MPPTPTFileTest))
                        {
                            UpdateMPPTPTDMA3Chunk(strTempFolder);
                        }
                    }
                }
                StatusWindow.UpdateTestStepStatus("Calibration decode : 80%");

                // Start and end come from the channel buffers. Outside Diagnosis and Admin the
                // first channel sets them and the loop stops. In those two modes the loop visits
                // every key and reassigns start and end each time, so the last key in enumeration
                // order sets them; keys 11 and 12 skip only the MemBank step.
                if (_chData.Count > 0)
                {
                    bool startTime = true;
                    foreach (int key in _chData.Keys)
                    {
                        if (startTime == true)
                        {
                            m_MinTimeScale = _chData[key].m_Buffer0.StartTime;
                            m_MaxTimeScale = _chData[key].m_Buffer0.EndTime;
                            if (FWAppObj.FWHost.AppMode == AppModule.Diagnosis ||
                                FWAppObj.FWHost.AppMode == AppModule.Admin)
                            {
                                if (key != 11 && key != 12) {
                                    // A stored full MemBank list replaces the host's list;
                                    // otherwise the first entry of the per-channel list, if there
                                    // is one, is appended to it.
                                    if (_chData[key].MemBank_MPPAllChannels != null)
                                        FWAppObj.FWHost.RTDataManager.m_MemBank_MPP = _chData[key].MemBank_MPPAllChannels;
                                    else if (_chData[key].MemBank_MPP?.Count > 0)
                                        FWAppObj.FWHost.RTDataManager.m_MemBank_MPP.Add(_chData[key].MemBank_MPP.First());
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                startTime = false;
                                break;
                            }
                        }
                    }
                }

                // Each channel buffer is closed once the ranges are read; the catch below does the
                // same on failure.
                foreach (int key in _chData.Keys)
                {
                    _chData[key].m_Buffer0.Close();
                }
                // Only SignalLoadstate becomes READY here; CClinePktLoadstate keeps the value set
                // at the start.
                SignalLoadstate = HostState.READY;

            }
            catch(Exception ex)
            {
                // Any exception, including a binder rejection or a corrupt archive, lands here:
                // the result and both states report failure, and the message replaces any
                // per-channel text gathered so far.
                retVal = false;
                errorMsg = "Unknown Error, Could not load the trace file";
                SignalLoadstate = HostState.ERROR;
                foreach (int key in _chData.Keys)
                {
                    _chData[key].m_Buffer0.Close();
                }
                SignalLoadstate = HostState.ERROR;
                CClinePktLoadstate = HostState.ERROR;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::DataStore LoadTrace ::" + ex.ToString());
            }

            // Lowered on the success path and after the catch alike.
            m_StopAddPoints = false;
            return retVal;
        }

        /// <summary>
        /// Extract binary data Temp AC DC Coil rect from dowload MPP TPT Eye file Chunk. And update over datastore.
        /// then same plot which we used to show eye data.
        /// </summary>
        /// <param name="folderName">temp folder in sample</param>
        private static void UpdateMPPTPTDMA3Chunk(string folderName)
        {
            // Static, so it works only through the host's RTDataManager and the folder passed in;
            // it does nothing unless Admin mode is active and the folder holds at least one
            // _EYE.bin file.
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.Admin)
                {
                    string[] sourceFileNames = Directory.GetFiles(folderName, "*_EYE.bin");

                    if (sourceFileNames.Length > 0)
                    {
                        //reset DMA3 Data storage
                        FWAppObj.FWHost.RTDataManager.ResetMPPTPTDMA3Data();
                        // ResetMPPTPTDMA3Data runs first; then the archived MemBank list, if
                        // present, replaces the host's m_MemBank_MPP before any eye bytes are
                        // decoded.
                        IFormatter formatter = new BinaryFormatter { Binder = new TraceEntryBinder() };
                        //Read MemBank incase of MPP Eye Mode
                        string memBankFileName = folderName + "\\MemBankData.bin";
                        if (File.Exists(memBankFileName))
                        {
                            using (Stream stream = new FileStream(memBankFileName, FileMode.Open, FileAccess.Read))
                            {
                                FWAppObj.FWHost.RTDataManager.m_MemBank_MPP =
                                    (List<Dictionary<CalibLibrary.VSB_CalibrationChannels, CalibLibrary.SysData.Data.BaseClass.ChannelCalibrationData>>)formatter.Deserialize(stream);
                            }
                        }

                        // The base raw log comes first, then numbered chunks are appended in order
                        // from 1 until a number is missing. Example: with chunks 1, 2 and 4
                        // present, 1 and 2 are appended, the search stops at 3 and 4 is ignored.
                        // Without the base log nothing is decoded.
                        string fileName = Path.Combine(folderName, AppController.MPP_TPT_EYE_RAWDataLogFile);
                        if (File.Exists(fileName))
                        {
                            List<byte> dataDMA3 = File.ReadAllBytes(fileName).ToList();

                            int index = 1;
                            while (true)
                            {
                                fileName = Path.Combine(folderName, $"MPP_Eye_Raw_Chunk_{index}_EYE.bin");
                                if (File.Exists(fileName))
                                {
                                    dataDMA3.AddRange(File.ReadAllBytes(fileName).ToList());
                                    index++;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            //Read eye bin files and update RTDataChunk in DatStore
                            FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.UpdateRTDataChunkMPP_TPTEyeData(dataDMA3, true);
                            // The decoded chunks are written to CSV only after the update call has
                            // filled them.
                            FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.WriteRTDataChunkToCSVFile();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}{ex}");
            }
        }

        /// <summary>
        /// Load the time and values from a file at the specified location
        /// High sampling rate.
        /// </summary>
        /// <param name="foldername">Path to load the file</param>
        public bool LoadPicoScopeTraceFile(string foldername, out string Errormsg)
        {
            // The parameter foldername is the path to a high-sample archive such as the second one
            // SaveTrace writes; it is checked and extracted the same way as in LoadTrace.
            bool retVal = true;
            Errormsg = "";

            try
            {
                SignalLoadstate = HostState.BUSY;
                Errormsg = "SUCCESS";
                m_StopAddPoints = true;
                string extvalue = Path.GetExtension(foldername);
                if (extvalue != ".grltrace")
                {
                    Errormsg = "Not a valid file";
                    SignalLoadstate = HostState.ERROR;
                    CClinePktLoadstate = HostState.ERROR;
                    return false;
                }

                string strTempFolder = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";
                CloseFileSteamer();
                if (Directory.Exists(strTempFolder))
                {
                    Directory.Delete(strTempFolder, true);
                }

                Directory.CreateDirectory(strTempFolder);

                if (!File.Exists(foldername))
                {
                    Errormsg = "File Not Found: " + foldername;
                    SignalLoadstate = HostState.ERROR;
                    CClinePktLoadstate = HostState.ERROR;
                    return false;
                }

                using (ZipArchive zipArchive = ZipFile.Open(foldername, ZipArchiveMode.Read))
                {
                    if (Directory.Exists(strTempFolder))
                        Directory.Delete(strTempFolder);
                    zipArchive.ExtractToDirectory(strTempFolder);
                }

                if (Directory.Exists(strTempFolder))
                {
                    // The same binder restricts the types the descriptors may contain.
                    IFormatter formatter = new BinaryFormatter { Binder = new TraceEntryBinder() };

                    // Descriptors match *_PS_S* and raw files *_PS_Ch_R*; a descriptor whose name
                    // starts with 4_ is paired with a raw file named 4_PS_Ch_R4 once the extension
                    // is stripped.
                    string[] sourceFileNames = Directory.GetFiles(strTempFolder, "*_PS_S*");

                    string[] dataFileNames = Directory.GetFiles(strTempFolder, "*_PS_Ch_R*");

                    foreach (string ds in sourceFileNames)
                    {
                        string strFileName = Path.GetFileName(ds);
                        using (Stream stream = new FileStream(ds, FileMode.Open, FileAccess.Read))
                        {
                            using (DataStream channelData = (DataStream)formatter.Deserialize(stream))
                            {
                                string[] strChannleNo = strFileName.Split('_');
                                string dataFileName = GetRawDataFile(dataFileNames, strChannleNo[0] + "_PS_Ch_R" + strChannleNo[0]);
                                // An unparsable prefix leaves the id at 0 rather than skipping the
                                // file as LoadTrace does.
                                int _strchNo = 0;
                                Int32.TryParse(strChannleNo[0], out _strchNo);
                                bool _flag = channelData.LoadPicoScopeTrace(dataFileName);
                                if (_flag)
                                {
                                    // Unlike LoadTrace, _chData is not cleared first, so channels
                                    // join whatever is already stored; an existing id makes Add
                                    // throw and the catch returns false.
                                    _chData.Add(_strchNo, channelData);
                                }
                                else
                                {
                                    retVal = false;
                                    Errormsg = Errormsg + "\n Unable to load Pico scope Channel File";
                                }
                            }
                        }
                    }
                }

                // The first channel in enumeration order alone sets the time range.
                if (_chData.Count > 0)
                {
                    bool startTime = true;
                    foreach (int key in _chData.Keys)
                    {
                        if (startTime == true)
                        {
                            m_MinTimeScale = _chData[key].m_Buffer0.StartTime;
                            m_MaxTimeScale = _chData[key].m_Buffer0.EndTime;
                            startTime = false;
                            break;
                        }
                    }
                }

                foreach (int key in _chData.Keys)
                {
                    _chData[key].m_Buffer0.Close();
                }
                SignalLoadstate = HostState.READY;

            }
            catch (Exception)
            {
                // Any exception ends the load with false and SignalLoadstate set to ERROR.
                retVal = false;
                SignalLoadstate = HostState.ERROR;
            }

            return retVal;
        }

        /// <summary>
        /// Decoding Signal from offline mode
        /// </summary>
        /// <param name="folderName"></param>
        public void DecodeSignalwithTrace(string folderName)
        {

            // Rebuilds the host's coil, rect and temperature chunk stores from an extracted trace
            // folder; the three stores are emptied first, so a channel pair missing from the
            // folder leaves its store empty.
            try
            {
                //Clear the coil and rect data in datastore
                FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Clear();
                FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Clear();
                FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Clear();

                List<RTDataChunk> RTDataStore = new List<RTDataChunk>();

                string[] sourceFileNames = Directory.GetFiles(folderName, "*_DS.bin");
                string[] DataFileNames = Directory.GetFiles(folderName, "*_DF_*");
                IFormatter formatter = new BinaryFormatter { Binder = new TraceEntryBinder() };
                RTDataChunk rtdata = new RTDataChunk(0, 4000, 0);

                Dictionary<int, RTDataChunk> rtDataStoreDict = new Dictionary<int, RTDataChunk>();
                foreach (string ds in sourceFileNames)
                {
                    string strFileName = Path.GetFileName(ds);

                    string[] strChannleNo = strFileName.Split('_');
                    int _strchNo = -1;
                    bool _flag = Int32.TryParse(strChannleNo[0], out _strchNo);
                    rtdata = new RTDataChunk(0, 4000, 0);
                    if (_flag)
                    {
                        using (Stream stream = new FileStream(ds, FileMode.Open, FileAccess.Read))
                        {
                            using (DataStream channelData = (DataStream)formatter.Deserialize(stream))
                            {
                                // StartTime times 10e7, which is 1e8, the reciprocal of
                                // CLOCK_TICK_TIME; a start of 0.0025 gives 250000. The sample
                                // interval is truncated to int for TicksPerSample.
                                rtdata.TimeStamp = (long)(channelData.StartTime * 10e7);
                                rtdata.TicksPerSample = (int)channelData.SampleIntervel;

                                string dataFileName = GetRawDataFile(DataFileNames, strChannleNo[0] + "_DF_ch_" + strChannleNo[0]);
                                // The full raw series is read at once and held as one
                                // RTChannelData in a chunk for that channel.
                                var data = channelData.ReadCompleteData(dataFileName);
                                rtdata.ChannelInfo.Add(_strchNo, new RTChannelData(data));
                            }
                        }

                        // The first descriptor for an id wins; a later one parsing to the same id
                        // is decoded but dropped.
                        if (!rtDataStoreDict.ContainsKey(_strchNo))
                            rtDataStoreDict.Add(_strchNo, rtdata);
                    }
                }
                int index = 0;

                //COIL
                if (rtDataStoreDict.ContainsKey(0) && rtDataStoreDict.ContainsKey(1))
                {
                    // Coil pairs channels 0 and 1, cut into chunks that hold both channels side by
                    // side.
                    RTDataChunk coilCh = rtDataStoreDict[0];
                    RTDataChunk rectCh = rtDataStoreDict[1];

                    // The loop length is the shorter channel's count, and chunks hold 253 samples.
                    // Example with 600 samples: chunks start at 0, 253 and 506, the last holding
                    // the remaining 94. The tail branch takes each channel's rest from its own
                    // count, so with 600 and 650 samples the last chunk holds 94 coil and 144 rect
                    // samples.
                    int minCount = coilCh.ChannelInfo[0].Data.Count <= rectCh.ChannelInfo[1].Data.Count ?
                                    coilCh.ChannelInfo[0].Data.Count : rectCh.ChannelInfo[1].Data.Count;

                    RTDataChunk rtChunk = new RTDataChunk(0, 4000, 0);

                    if (coilCh.ChannelInfo.ContainsKey(0) && rectCh.ChannelInfo.ContainsKey(1))
                    {
                        long ticksPerTime = 0;

                        //handle different start/end timing to sync both channel.
                        ticksPerTime = rtDataStoreDict[0].TimeStamp;

                        // Stamps advance by chunk length times the coil channel's TicksPerSample
                        // from its start; with start 1000 and 4 ticks per sample the chunks are
                        // stamped 1000, 2012 and 3024.
                        rtChunk.TimeStamp = ticksPerTime;
                        rtChunk.TicksPerSample = rtDataStoreDict[0].TicksPerSample;
                        while (minCount > index)
                        {
                            try
                            {
                                // A count exactly 253 past index falls to the tail branch, which
                                // then takes the same 253 samples.
                                if (minCount > index + 253)
                                {
                                    List<ushort> d = coilCh.ChannelInfo[0].Data.GetRange(index, 253);
                                    rtChunk.ChannelInfo.Add(0, new RTChannelData(d));

                                    rtChunk.ChannelInfo.Add(1, new RTChannelData(rectCh.ChannelInfo[1].Data.GetRange(index, 253)));
                                    ticksPerTime += 253 * rtDataStoreDict[0].TicksPerSample;
                                }
                                else
                                {
                                    rtChunk.ChannelInfo.Add(0, new RTChannelData(coilCh.ChannelInfo[0].Data.GetRange(index, coilCh.ChannelInfo[0].Data.Count - index)));
                                    rtChunk.ChannelInfo.Add(1, new RTChannelData(rectCh.ChannelInfo[1].Data.GetRange(index, rectCh.ChannelInfo[1].Data.Count - index)));
                                    ticksPerTime += (coilCh.ChannelInfo[0].Data.Count - index) * rtDataStoreDict[0].TicksPerSample;
                                }

                                // The chunk is stored and then replaced by a new object, so each
                                // stored chunk is distinct and carries the next stamp.
                                FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Add(rtChunk);
                                index += 253;
                                rtChunk = new RTDataChunk(0, 4000, 0);
                                rtChunk.TimeStamp = ticksPerTime;
                                rtChunk.TicksPerSample = rtDataStoreDict[0].TicksPerSample;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // The last coil chunk's stamp is handed to the RT manager; the rect block
                        // does the same for its store.
                        FWAppObj.FWHost.RTDataManager.m_LastADCTimeStamp_coil = FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Last().TimeStamp;
                    }
                }
                index = 0;
                //RECT
                if (rtDataStoreDict.ContainsKey(2) && rtDataStoreDict.ContainsKey(3))
                {
                    // Rect pairs channels 2 and 3 with the same 253-sample chunking and timing,
                    // based on channel 2's start and tick rate.
                    RTDataChunk VbCh = rtDataStoreDict[2];
                    RTDataChunk IbCh = rtDataStoreDict[3];
                    RTDataChunk rtChunk = new RTDataChunk(0, 4000, 0);

                    if (VbCh.ChannelInfo.ContainsKey(2) && IbCh.ChannelInfo.ContainsKey(3))
                    {
                        //handle first chunkTimestamp..
                        long ticksPerTime = 0;
                        ticksPerTime = rtDataStoreDict[2].TimeStamp;

                        rtChunk.TimeStamp = ticksPerTime;
                        rtChunk.TicksPerSample = rtDataStoreDict[2].TicksPerSample;
                        int minCount = VbCh.ChannelInfo[2].Data.Count <= IbCh.ChannelInfo[3].Data.Count ?
                                                                            VbCh.ChannelInfo[2].Data.Count : IbCh.ChannelInfo[3].Data.Count;

                        while (minCount > index)
                        {
                            if (minCount > index + 253)
                            {
                                rtChunk.ChannelInfo.Add(2, new RTChannelData(VbCh.ChannelInfo[2].Data.GetRange(index, 253)));
                                rtChunk.ChannelInfo.Add(3, new RTChannelData(IbCh.ChannelInfo[3].Data.GetRange(index, 253)));
                                ticksPerTime += 253 * rtDataStoreDict[2].TicksPerSample;
                            }
                            else
                            {
                                rtChunk.ChannelInfo.Add(2, new RTChannelData(VbCh.ChannelInfo[2].Data.GetRange(index, VbCh.ChannelInfo[2].Data.Count - index)));
                                rtChunk.ChannelInfo.Add(3, new RTChannelData(IbCh.ChannelInfo[3].Data.GetRange(index, IbCh.ChannelInfo[3].Data.Count - index)));
                                ticksPerTime += (VbCh.ChannelInfo[2].Data.Count - index) * rtDataStoreDict[2].TicksPerSample;
                            }
                            FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Add(rtChunk);
                            index += 253;
                            rtChunk = new RTDataChunk(0, 4000, 0);
                            rtChunk.TimeStamp = ticksPerTime;
                            rtChunk.TicksPerSample = rtDataStoreDict[2].TicksPerSample;
                        }
                        FWAppObj.FWHost.RTDataManager.m_LastADCTimeStamp_rect = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp;
                    }
                }


                index = 0;
                //TEMPERATURE
                if (rtDataStoreDict.ContainsKey(11) && rtDataStoreDict.ContainsKey(12))
                {
                    // Temperature pairs channels 11 and 12 the same way, with no last-timestamp
                    // update afterwards.
                    RTDataChunk VbCh = rtDataStoreDict[11];
                    RTDataChunk IbCh = rtDataStoreDict[12];
                    RTDataChunk rtChunk = new RTDataChunk(0, 4000, 0);

                    if (VbCh.ChannelInfo.ContainsKey(11) && IbCh.ChannelInfo.ContainsKey(12))
                    {
                        //handle first chunkTimestamp..
                        long ticksPerTime = 0;
                        ticksPerTime = rtDataStoreDict[11].TimeStamp;

                        rtChunk.TimeStamp = ticksPerTime;
                        rtChunk.TicksPerSample = rtDataStoreDict[11].TicksPerSample;
                        int minCount = VbCh.ChannelInfo[11].Data.Count <= IbCh.ChannelInfo[12].Data.Count ?
                                                                            VbCh.ChannelInfo[11].Data.Count : IbCh.ChannelInfo[12].Data.Count;

                        while (minCount > index)
                        {
                            if (minCount > index + 253)
                            {
                                rtChunk.ChannelInfo.Add(11, new RTChannelData(VbCh.ChannelInfo[11].Data.GetRange(index, 253)));
                                rtChunk.ChannelInfo.Add(12, new RTChannelData(IbCh.ChannelInfo[12].Data.GetRange(index, 253)));
                                ticksPerTime += 253 * rtDataStoreDict[11].TicksPerSample;
                            }
                            else
                            {
                                rtChunk.ChannelInfo.Add(11, new RTChannelData(VbCh.ChannelInfo[11].Data.GetRange(index, VbCh.ChannelInfo[11].Data.Count - index)));
                                rtChunk.ChannelInfo.Add(12, new RTChannelData(IbCh.ChannelInfo[12].Data.GetRange(index, IbCh.ChannelInfo[12].Data.Count - index)));
                                ticksPerTime += (VbCh.ChannelInfo[11].Data.Count - index) * rtDataStoreDict[11].TicksPerSample;
                            }
                            FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Add(rtChunk);
                            index += 253;
                            rtChunk = new RTDataChunk(0, 4000, 0);
                            rtChunk.TimeStamp = ticksPerTime;
                            rtChunk.TicksPerSample = rtDataStoreDict[11].TicksPerSample;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("{0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        private string GetRawDataFile(string[] strFileNames, string searchStr)
        {
            // Linear, exact and case-sensitive match on the name without its extension; the first
            // hit wins, and no match returns an empty string.
            string retFile = "";
            try
            {
                foreach (string file in strFileNames)
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    if (name == searchStr)
                    {
                        retFile = file;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                retFile = ("");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::DataStore LoadTrace ::" + ex.ToString());
            }
            return retFile;
        }



        /// <summary>
        /// Adds the points to the data store
        /// </summary>
        /// <param name="channel">Channel to add the data to</param>
        /// <param name="points">Datapoints to be added</param>
        /// <param name="startTime">Starttime of the first datapoint</param>
        /// <param name="sampleInterval">Sampling Interval</param>
        public void AddRawData(int channel, List<ushort> points, long startTime, long sampleInterval)
        {
            try
            {
                List<ushort> li = null;

                // The first data for a channel creates its DataStream with raw file ch_<id>.bin
                // and takes calibration from the RT manager; later calls only append samples.
                if (!_chData.ContainsKey(channel))
                {
                    string fileName = "ch_" + channel.ToString() + ".bin";
                    DataStream channelData = new DataStream(fileName, channel, 5 * 100000, 10 * 100000, 1 * 50000);

                    Dictionary<MeasurementChannels, CalibrationData> calibInfo = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo;
                    if (calibInfo.ContainsKey((MeasurementChannels)channel))
                    {
                        int measurementChannel = channel;
                        // Calibration from calibInfo is applied only to ids below 10; a calibrated
                        // id of 10 or more gets neither gradient nor offset here.
                        if (measurementChannel < 10)
                        {
                            // Outside Production the average gradient and offset are used; in
                            // Production the gradient table and offset.
                            if (FWAppObj.FWHost.AppMode != AppModule.Production)
                            {
                                channelData.AvgGradient_MPP = calibInfo[(MeasurementChannels)measurementChannel].AvgGradient;
                                channelData.Offset = calibInfo[(MeasurementChannels)measurementChannel].ConstantOffset;

                                //For MPP calc with Gn need all channel information to calculate the MPP gain and offset with 8 to 4 Channel
                                if (FWAppObj.FWHost.AppMode == AppModule.Diagnosis || FWAppObj.FWHost.AppMode == AppModule.Admin)
                                {
                                    // Each MemBank dictionary holding this channel contributes a
                                    // one-entry dictionary, so MemBank_MPP gets one item per
                                    // matching bank, in bank order.
                                    int vsbChannel = FWAppObj.FWHost.RTDataManager.Convert_MeasurementChannelIndTo_VSBCalibChannelIndex((MeasurementChannels)channel);
                                    foreach (var item in FWAppObj.FWHost.RTDataManager.m_MemBank_MPP)
                                    {
                                        if (item.ContainsKey((CalibLibrary.VSB_CalibrationChannels)vsbChannel))
                                        {
                                            CalibLibrary.SysData.Data.BaseClass.ChannelCalibrationData data;
                                            item.TryGetValue((CalibLibrary.VSB_CalibrationChannels)vsbChannel, out data);
                                            Dictionary<CalibLibrary.VSB_CalibrationChannels, CalibLibrary.SysData.Data.BaseClass.ChannelCalibrationData> memBank = new Dictionary<CalibLibrary.VSB_CalibrationChannels, CalibLibrary.SysData.Data.BaseClass.ChannelCalibrationData>();
                                            memBank.Add((CalibLibrary.VSB_CalibrationChannels)vsbChannel, data);
                                            channelData.MemBank_MPP.Add(memBank);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                channelData.Gradient = calibInfo[(MeasurementChannels)measurementChannel].Gradient;
                                channelData.Offset = calibInfo[(MeasurementChannels)measurementChannel].ConstantOffset;
                            }
                        }
                    }
                    else//dummy for force plot
                    {
                        Gradientinfo g = new Gradientinfo(0.1, 0.0, 10000.0, 0.0);
                        Dictionary<int, Gradientinfo> gi = new Dictionary<int, Gradientinfo>();
                        gi.Add(1, g);
                        channelData.Gradient = gi;
                        channelData.Offset = 0.0;
                    }

                    _chData.Add(channel, channelData);
                    // StartTime is set once, from the call that creates the channel.
                    _chData[channel].StartTime = startTime;

                    if (points.Count > 0)
                    {
                        // The minimum is updated only here, when a channel is first created with
                        // points; later calls for an existing channel do not lower it.
                        if (!MinTimeSacleUpdated)
                        {
                            m_MinTimeScale = startTime;
                            MinTimeSacleUpdated = true;
                        }

                        if (m_MinTimeScale > startTime)
                        {
                            m_MinTimeScale = startTime;
                        }
                    }
                }
                // Points are copied into a new list so the stream does not share the caller's
                // list.
                li = new List<ushort>();
                li.AddRange(points);

                _chData[channel].AddData(li, sampleInterval);

                if (points.Count > 0)
                {
                    // Example: start 1000, 253 points and interval 4 give 2012, which replaces
                    // m_MaxTimeScale when larger.
                    long maxTimeScale = startTime + (points.Count * sampleInterval);
                    if (m_MaxTimeScale.Equals(double.NaN) || m_MaxTimeScale < maxTimeScale)
                    {
                        m_MaxTimeScale = maxTimeScale;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT:: AddRawDataPoints ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the minimum time on the scale of the data
        /// </summary>
        public double MinTime
        {
            get
            {
                // Ticks times CLOCK_TICK_TIME; 0 until data arrives or a load sets the range.
                return m_MinTimeScale * CLOCK_TICK_TIME;
            }
        }

        /// <summary>
        /// Returns the maximum time on the scale of the data
        /// </summary>
        public double MaxTime
        {
            get
            {
                // Same conversion for the latest end of the stored data.
                return m_MaxTimeScale * CLOCK_TICK_TIME;
            }
        }

        /// <summary>
        /// Removes all the data in the store
        /// </summary>
        public void ClearAllData()
        {
            // Empties packets and the time range, then for each channel closes it and deletes its
            // SignalFiles\<id>_DS.bin and its raw file, ignoring delete errors, before resetting
            // its buffer and clearing the dictionary.
            if (PacketData != null)
            {
                PacketData.Clear();
            }
            m_MinTimeScale = 0;
            m_MaxTimeScale = 0;

            string dataFile = FWAppObj.FWHost.AppDataFolder + "SignalFiles";
            foreach (int key in _chData.Keys)
            {
                DataStream chDateFile = _chData[key];
                chDateFile.Close();
                string fileName = chDateFile.RawFileName;
                string dateFile = dataFile + "\\" + key.ToString() + "_DS.bin";

                try
                {
                    if (File.Exists(dateFile))
                        File.Delete(dateFile);
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                }
                catch (Exception)
                { }

                _chData[key].m_Buffer0.ResetFileBuffer();
            }

            if (_chData != null)
                _chData.Clear();
        }
        
        /// <summary>
        /// Get End Time of the recorded trace
        /// </summary>
        /// <returns>Datastore end time</returns>
        public double GetSignalEndTime(int channelNumber = -1)
        {
            // A positive channelNumber reads that channel and throws KeyNotFoundException if it is
            // absent; 0 or a negative value reads the first key's stream. Returns 0.0 when no
            // channels exist.
            if (_chData.Count > 0)
            {
                if (channelNumber > 0)
                    return (_chData[channelNumber].EndTime);
                else
                    return (_chData[_chData.First().Key].EndTime);
            }
            else
                return 0.0;
        }

        /// <summary>
        /// Get End Time of the recorded trace
        /// </summary>
        /// <returns>Datastore end time</returns>
        public double GetSignalEndTimeBuffer3(int channelNumber = -1)
        {
            // Same channel selection as GetSignalEndTime, reading EndTimeBuffer3 instead.
            if (_chData.Count > 0)
            {
                if (channelNumber > 0)
                    return (_chData[channelNumber].EndTimeBuffer3);
                else
                    return (_chData[_chData.First().Key].EndTimeBuffer3);
            }
            else
                return 0.0;
        }
        /// <summary>
        /// Get Start Time of the recorded trace
        /// </summary>
        /// <returns>Datastore Start time</returns>
        public double GetSignalStartTime(int channelNumber = -1)
        {
            // Same channel selection rule, reading the start time.
            if (_chData.Count > 0)
            {
                if (channelNumber > 0)
                    return (_chData[channelNumber].StartTime);
                else
                    return (_chData[_chData.First().Key].StartTime);
            }
            else
                return 0.0;
        }

        /// <summary>
        /// Get the points for display on plot
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public ShortDisplayPoint GetDisplayPoints(int channel)
        {
            ShortDisplayPoint retValue = new ShortDisplayPoint();
            // An unknown channel returns an empty ShortDisplayPoint.
            if (!_chData.ContainsKey(channel))
                return retValue;

            retValue = _chData[channel].GetDisplayPoints(channel);

            // For channels 2 and 3 the axis is stretched down to include 0: a minimum of 1.5
            // becomes 0, while -0.3 stays. Channels 11 and 12 are pinned to 0 even when their
            // minimum is negative.
            if (channel == 2 || channel == 3)
            {
                if (retValue.YaxisMin > 0)
                    retValue.YaxisMin = 0;
            }

            if (channel == 11 || channel == 12)
            {
                retValue.YaxisMin = 0;
            }
            return retValue;
        }

        /// <summary>
        /// Get the points for display on plot within the specified timestamp
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public ShortDisplayPoint GetDisplayPoints_withinTimestamp(int channel, double startTime, double endTime, int numberOfPoints)
        {
            ShortDisplayPoint retValue = new ShortDisplayPoint();
            if (!_chData.ContainsKey(channel))
                return retValue;

            // Same as GetDisplayPoints but over a time window padded to numberOfPoints by the
            // stream; only channels 11 and 12 get the zero axis minimum here.
            retValue = _chData[channel].GetPaddedDisplayPoints(startTime, endTime, numberOfPoints, channel);
            if (channel == 11 || channel == 12)
            {
                retValue.YaxisMin = 0;
            }
            return retValue;
        }

        /// <summary>
        /// Get the points for display on plot within the specified timestamp during offline mode
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public ShortDisplayPoint GetDisplayPointsOffline(int channel, double startTime, double endTime, int numberOfPoints, bool addFirstAndLast = true)
        {
            ShortDisplayPoint retValue = new ShortDisplayPoint();
            if (!_chData.ContainsKey(channel))
                return retValue;

            // Offline reads switch to the high-sample padding method when the host reports a
            // high-sample file loaded.
            if (FWAppObj.FWHost.isPicoScopeFile)
                retValue = _chData[channel].GetPaddedDisplayPointsPicoScope(startTime, endTime, numberOfPoints);
            else
                retValue = _chData[channel].GetPaddedDisplayPoints(startTime, endTime, numberOfPoints, channel);

            if (channel == 11 || channel == 12)
            {
                retValue.YaxisMin = 0;
            }
            return retValue;
        }

        /// <summary>
        /// Get the points for display on plot
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public List<BasePoint> GetDisplaySeries(int channel, double startTime, double endTime, int numberOfPoints, bool addFirstAndLast = true)
        {
            List<BasePoint> retValue = new List<BasePoint>();
            if (!_chData.ContainsKey(channel))
                return retValue;

            // Empty list for an unknown channel; otherwise the stream's series for the window.
            retValue = _chData[channel].GetDisplaySeries(startTime, endTime, numberOfPoints);

            return retValue;
        }

        /// <summary>
        /// Get the point from the data store based on the time value given
        /// </summary>
        /// <param name="dTimeStamp"></param>
        /// <param name="basePoints"></param>
        /// <returns></returns>
        public int GetIndex(double dTimeStamp, List<BasePoint> basePoints)
        {
            // Returns -1 for an empty list. At least two points are needed, since the spacing
            // comes from the first two; a single point makes basePoints[1] throw.
            if (basePoints.Count < 1)
                return -1;

            double firstPointTimeStamp = (basePoints[0].TimeStampInSeconds);
            double lastPointTimeStamp = (basePoints[basePoints.Count - 1].TimeStampInSeconds);

            // The time is clamped into the list's range first.
            dTimeStamp = dTimeStamp < firstPointTimeStamp ? firstPointTimeStamp : dTimeStamp;
            dTimeStamp = dTimeStamp > lastPointTimeStamp ? lastPointTimeStamp : dTimeStamp;

            double iTimeScale = (basePoints[1].TimeStampInSeconds) - firstPointTimeStamp;
            // Assumes even spacing and truncates. Example: points at 0.000 and 0.001 with time
            // 0.0057 give 5.7 and index 5; a time past the end clamps to the last point's offset.
            return (int)((dTimeStamp - firstPointTimeStamp) / iTimeScale);
        }

        /// <summary>
        /// Get the voltage value at the time specified for a channel
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public double GetValueAtTimeForChannel(int channel, double timeStamp)
        {
            double retValue = 0;
            if (_chData.ContainsKey(channel))
            {
                // 0 is returned for an unknown channel, indistinguishable from a real zero
                // reading.
                retValue = _chData[channel].GetVoltageAtTime(timeStamp, channel);
            }
            return retValue;
        }

        public void CloseFileSteamer()
        {
            try
            {
                if (_chData != null)
                {
                    foreach (int key in _chData.Keys)
                    {
                        // Closes the buffer of each channel whose file size is above zero; empty
                        // buffers are left as they are.
                        if (_chData[key].m_Buffer0.GetFilsize > 0)
                            _chData[key].m_Buffer0.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PLOT::Close File streamer ::" + ex.ToString());
            }
        }

        public double GetCurrentFileSize()
        {
            // NaN means no size is available: no channels, an empty channel list, a missing
            // buffer, a zero size or an error. Reading GetChannelData here refreshes _ChannelList
            // as a side effect.
            double? bufferSize = null;
            double retVal = double.NaN;
            
            try
            {
                if (_chData?.Count > 0 && GetChannelData?.Count > 0)
                {
                    KeyValuePair<int, DataStream> firstEntry = _chData.FirstOrDefault();
                    
                    if (firstEntry.Value?.m_Buffer0 != null)
                    {
                        if (firstEntry.Value.m_Buffer0.GetFilsize > 0)
                        {
                            bufferSize = firstEntry.Value.m_Buffer0.GetFilsize;
                            // Bytes to mebibytes, 5242880 giving 5.0; only the first channel's
                            // buffer is measured.
                            retVal = bufferSize.Value / (1024 * 1024);
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, 
                            "DataStore.GetCurrentFileSize: No valid DataStream buffer found");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                    $"DataStore.GetCurrentFileSize: Error accessing file size - {ex.Message}");
                retVal = double.NaN;
            }
            
            return retVal;
        }

        /// <summary>
        /// Writes the RT data chunk data to csv file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="_chunkData"></param>
        public void WriteDataToCSV(string fileName, List<RTDataChunk> _chunkData)
        {
            try
            {
                // A null list writes nothing.
                if (_chunkData != null)
                {
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                    for (int i = 0; i < _chunkData.Count; i++)
                    {
                        RTDataChunk eachDataChunk = _chunkData[i];
                        foreach (KeyValuePair<int, RTChannelData> channel in eachDataChunk.ChannelInfo)
                        {
                            // One file per channel key, named fileName_<key>.csv and opened in
                            // append mode for each chunk, so successive chunks accumulate. Each
                            // chunk writes timestamp,channel,first sample and then one ,,sample
                            // row per further sample; stamp 1000 for channel 0 with samples 5 and
                            // 7 writes 1000,0,5 then ,,7.
                            using (StreamWriter csvfile = new StreamWriter(fileName + string.Format("_{0}.csv", channel.Key), true))
                            {
                                // An empty sample list throws at Data[0], and the empty catch then
                                // ends the whole write without a log.
                                csvfile.WriteLine(string.Format("{0},{1},{2}", eachDataChunk.TimeStamp, channel.Key, channel.Value.Data[0]));
                                for (int k = 1; k < channel.Value.Data.Count; k++)
                                {
                                    csvfile.WriteLine(string.Format(",,{0}", channel.Value.Data[k]));
                                }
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
        /// Ensures DataStream file handles are properly released before file operations
        /// </summary>
        private void EnsureDataStreamFileHandlesReleased()
        {
            try
            {
                // Closes each stream and its first buffer; an error on one channel is logged and
                // the remaining channels are still closed.
                foreach (var channelData in _chData)
                {
                    try
                    {
                        channelData.Value?.Close();
                        // Also ensure the FileBuffer is closed
                        channelData.Value?.m_Buffer0?.Close();
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                            $"Error closing DataStream for channel {channelData.Key}: {ex.Message}");
                    }
                }
                
                // Force garbage collection to ensure file handles are released
                GC.Collect();
                // Collect, wait for finalizers, collect again: objects finalized in the first pass
                // are reclaimed in the second, so finalizers that close handles have run before
                // SaveTrace continues; then a 200 ms pause follows.
                GC.WaitForPendingFinalizers();
                GC.Collect();
                
                // Give a small delay for file handles to be properly released
                System.Threading.Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                    $"{System.Reflection.MethodBase.GetCurrentMethod().Name}{ex}");
            }
        }

        #endregion

        /// <summary>
        /// Binds what the trace entries hold (the channel DataStreams, the packet list and the
        /// MemBank list) only to the types the program writes into them. Any other type stops the
        /// load, so a trace file from elsewhere cannot have the formatter build other objects.
        /// </summary>
        private sealed class TraceEntryBinder : SerializationBinder
        {
            /// <summary>
            /// Holds exact types and open generic definitions. EqualityComparer&lt;T&gt;.Default's
            /// runtime type is added as a generic definition because a serialized dictionary
            /// carries its comparer, whose concrete type is not named in source.
            /// </summary>
            private static readonly HashSet<Type> m_TraceTypes = new HashSet<Type>
            {
                typeof(DataStream), typeof(FileBuffer), typeof(MemoryBuffer), typeof(BasePoint),
                typeof(AppFrameWork.DTO.ShortDisplayPointDTO), typeof(Gradientinfo), typeof(QIPktData),
                typeof(CalibLibrary.VSB_CalibrationChannels), typeof(CalibLibrary.SysData.ADCDataType),
                typeof(CalibLibrary.SysData.Data.BaseClass.ChannelCalibrationData),
                typeof(CalibLibrary.SysData.Data.BaseClass.ChannelElement),
                typeof(System.Collections.SortedList), typeof(System.Collections.Comparer),
                typeof(System.Globalization.CompareInfo), typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>),
                EqualityComparer<int>.Default.GetType().GetGenericTypeDefinition(),
                EqualityComparer<CalibLibrary.VSB_CalibrationChannels>.Default.GetType().GetGenericTypeDefinition()
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Resolves the name against the named assembly; an unresolvable name gives null
                // and is rejected like a type outside the set.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsTraceType(type))
                    throw new SerializationException("Trace file holds a type that traces do not carry: " + typeName);
                return type;
            }

            private static bool IsTraceType(Type type)
            {
                // Arrays are judged by element type, primitives and string pass, and a generic
                // type needs an allowed definition plus allowed arguments, checked recursively.
                // Example: Dictionary<VSB_CalibrationChannels, ChannelCalibrationData> passes;
                // List<object> fails because object is neither primitive nor listed.
                if (type.IsArray)
                    return IsTraceType(type.GetElementType());
                if (type.IsPrimitive || type == typeof(string))
                    return true;
                if (type.IsGenericType)
                    return m_TraceTypes.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsTraceType);
                return m_TraceTypes.Contains(type);
            }
        }

    }
}
