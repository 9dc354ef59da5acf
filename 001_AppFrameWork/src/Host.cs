/*
 * Holds the application-wide state and services for one running app, and moves popup dialogs and
 * debug logging between worker threads and a web UI. The constructor reads app metadata, roots
 * every path under the HOMEDRIVE BRIVATRA folder, creates the folder tree, loads the property and
 * configuration bags, and starts a file watcher and a 100 ms timer. Any thread can queue a log
 * line, and the timer later drains the queue into DebugLogger.log under a lock. The ShowMessage
 * family publishes a new UIMessage and a blank UIMessageResponse, then polls every 500 ms until
 * the responder sets HasResponse. Some methods reach the shared host through FWAppObj.FWHost
 * rather than this.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web.UI;
using System.Windows.Forms;
using AppFrameWork.PacketStreaming.ImpedanceData;
using AppFrameWork.PacketStreaming.PowerData;

namespace AppFrameWork
{
    /// <summary>
    /// Most members are plain public fields or pass-through properties; the constructor sets up the
    /// folder layout and the objects behind them, so they are only valid once it has finished.
    /// </summary>
    public class Host
    {
        #region Variables
        // private
        private HostState m_HostState;
        /// <summary>
        /// Tracked separately from m_HostState; the constructor sets both to READY, and each is
        /// changed only through its own property.
        /// </summary>
        private HostState m_TestExecutionState;
        private bool m_Host_APIState;
        /// <summary>
        /// Reused writer. WriteLogToFile reopens it in append mode on each tick, while
        /// ClearDebugLogFile reopens it in overwrite mode, and each closes it afterwards.
        /// </summary>
        private StreamWriter m_DebugLogWriter;
        /// <summary>
        /// Set by the constructor to AppDataFolder plus "LogFiles\DebugLogger.log", so it is only
        /// meaningful after AppDataFolder has been resolved.
        /// </summary>
        private string m_DebugFileName;
        /// <summary>
        /// Root of every app path, ending in a backslash, for example "C:\BRIVATRA\" when HOMEDRIVE
        /// is "C:".
        /// </summary>
        private string m_TempFilePath;
        /// <summary>
        /// Starts as STATUS. It is read only by the exception overload of WriteToDebugLogger, where
        /// DEBUG lets every message level through.
        /// </summary>
        private DebugModeType m_DebugMode;
        private GRLRTDataManager m_RTDataManager;
        private BrivatraPacketDataManager m_PacketDataManager;
        private PropertyBag m_PropertyBag;
        private ConfigurationBag m_cfgBag;
        private int m_ProgressValue;
        private SignalClassFactory m_SignalClassFactory;
        private ResultsKeeper m_ResultsKeeper;
        private string m_StatusMessage = "";
        /// <summary>
        /// Default mode, kept unless the metadata file has an entry for its ApplicationMode; the
        /// packet manager and the power models are built from whichever value is in effect.
        /// </summary>
        private AppModule m_AppModule = AppModule.C3_TPR;
        /// <summary>
        /// Kept current by the EthernetEngine ConnectionChanged subscription made in the
        /// constructor.
        /// </summary>
        private EthernetConnectionState ethConnectionStatus = EthernetConnectionState.DISCONNECTED;
        /// <summary>
        /// Producer side of the debug log. Any thread may enqueue, and the timer callback is the
        /// only code that dequeues and writes to disk.
        /// </summary>
        private ConcurrentQueue<string> m_DebugLogs;
        /// <summary>
        /// Plain bool gate that the exception overload of WriteToDebugLogger checks before its work
        /// and clears after it.
        /// </summary>
        private bool m_LogWritingInProgress = false;
        /// <summary>
        /// Fires every 100 ms; each tick flushes whatever has been queued in m_DebugLogs since the
        /// last one.
        /// </summary>
        System.Timers.Timer m_DebugLogTimer;
        private PowerTransferInfo _powerTransferInfo;
        /// <summary>
        /// This and the next two models are created only when AppMode is MPP_TPT; in other modes
        /// they stay null until something assigns them.
        /// </summary>
        private PowerDataModel _powerDataModel;
        private ImpedanceDataModel _impedanceDataModel;
        private PowerChartDataModel _powerChartDataModel;

        // public                                                                                                                                                                                                   
        public DelegateForceStopEvents DelegateForceStopEvent;
        /// <summary>
        /// Filled from the metadata entry; stays null when no entry is applied.
        /// </summary>
        public string FWversion;
        /// <summary>
        /// Filled only when ApplicationLoc is the TPT location.
        /// </summary>
        public string BppFWversion;
        public double IdentificatioPacketVersion;
        /// <summary>
        /// Becomes m_TempFilePath plus the metadata folder name. If no metadata is applied it stays
        /// empty, and every derived folder is then relative to the working directory.
        /// </summary>
        public string AppDataFolder = "";
        /// <summary>
        /// //public App Display name
        /// </summary>
        public string AppDisplayName = "";
        public const double Freq_ScalingFactor = 10;
        /// <summary>
        /// Seconds to wait for the first valid message, and the estimated wait for the run, that
        /// waitforvalidMsgs uses when it is given no values.
        /// </summary>
        public const int DefaultTimeout = 10;
        public const byte ucWaittimeforvalidmsg = 180;
        public bool isPicoScopeFile = false;
        public bool isTekScopeFile = false;
        public bool isADCTextFile = false;
        public bool IsApplicationActive = true;
        public string ActiveBroswer = "";
        /// <summary>
        /// The constructor compares this against the TPT and TPR location names to decide which
        /// extra metadata fields to load and how to build the display name.
        /// </summary>
        public string ApplicationLoc = "BRIVATRA-WP-TPR-C3";
        public string UIVersion = "";
        public double ELoadandPPSVersion = 2.6;
        public string SSBL_ShortFixtureVersion = "";
        public string SWVersion = "";
        /// <summary>
        /// Default port, replaced by AppPortNumber from the metadata entry when one is applied.
        /// </summary>
        public int AppPortNumber = 3003;
        public bool EnableDebugBuild = false;
        /// <summary>
        /// Loaded only in the TPR branch of the constructor.
        /// </summary>
        public double ExpectedShortFixtureFWVersion = 0;
        public double ReadShortcircuitBoardFWVersion = 0;
        public bool IsNotEloadUpdate = false;
        public bool IsShortFixtureConnected = false;
        public bool IsNOtEloadUpdate = false;
        /// <summary>
        /// Loaded in both the TPT and TPR branches; when true it adds the _25WBetaName suffix to
        /// UIAppmodeDisplayName.
        /// </summary>
        public bool Is25WSupported = false;
        public string UIAppmodeDisplayName = "";
        public string FW_Location = "";
        /// <summary>
        /// All four are set in the constructor from AppDataFolder; DirDebugFilePath ends up equal
        /// to m_DebugFileName.
        /// </summary>
        public string DirSignalPath = "", DirDebugFilePath = "", DirTempreport = "", DirOfflinereport = "";
        public string CurrentReportFolder = "";
        public string ParentReprtFolder = "";
        public string DirTempreport_folder = "", Foldername = "";
        public string SavedTracePath = "";
        public string PacketLogFilePath = "";
        public string EyeDiagramFileLoc = "";
        public bool isSimpleMode = false;
        public bool testCaseReqDma1decoding = false;
        public bool testCaseReqDma2decoding = false;
        public AppRunningMode TestcaseOrExerciser = AppRunningMode.TestCaseMode;
        public bool isTestStartApiSent = false;
        /// <summary>
        /// Watches AppConfigurationFile.json in the AppData folder and reloads the RF value when
        /// that file is written.
        /// </summary>
        public FileSystemWatcher File_watcher = null;
        public bool enableDebugLog = false;
        public TestCycle FreqMode = TestCycle._128kHz;
        public double Twindow_offset = 0;
        public bool isBrowserRefreshed = false;
        public bool isQiSpecificationMode = false;
        /// <summary>
        /// Each thread lazily gets its own Random. Until InitializeRandom is called these are
        /// unseeded, so threads do not share one Random instance.
        /// </summary>
        private System.Threading.ThreadLocal<System.Random> _Random = new System.Threading.ThreadLocal<System.Random>(() => new Random());
        /// <summary>
        /// Returns the calling thread's Random from whichever ThreadLocal is current at the time of
        /// the call.
        /// </summary>
        public Random randomWithSeed { get { return _Random.Value; } }
        public int RandomSeed { get; private set; }

        /// <summary>
        /// Swaps in a new ThreadLocal whose factory seeds every thread's Random with the same seed.
        /// Any thread that first reads randomWithSeed after the swap starts the same sequence, for
        /// example seed 5 gives two threads identical first values.
        /// </summary>
        public void InitializeRandom(int seed)
        {
            RandomSeed = seed;
            var randomOld = new System.Threading.ThreadLocal<System.Random>(() => new Random(seed));
            // Interlocked.Exchange makes the swap atomic, so readers see either the old
            // ThreadLocal or the new one; the old one is then disposed.
            var randomFinal = Interlocked.Exchange(ref _Random, randomOld);
            randomFinal?.Dispose();
        }

        /// <summary>
        /// Read straight from DecodeHelper each time, so it reflects the latest decoded mode rather
        /// than AppMode.
        /// </summary>
        public QIAppMode appModeState { get { return DecodeHelper.DecodedAppmode; } }

        /// <summary>
        /// The setter does nothing besides store the value; the constructor's event subscription is
        /// its main writer.
        /// </summary>
        public EthernetConnectionState EthernetConnectionStatus
        {
            get { return ethConnectionStatus; }
            set { ethConnectionStatus = value; }
        }

        #endregion

        #region Properties

        public GRLRTDataManager RTDataManager
        {
            get { return m_RTDataManager; }
            set { m_RTDataManager = value; }
        }
        /// <summary>
        /// Process the Rx packet bytes
        /// </summary>
        public BrivatraPacketDataManager PacketDataManager
        {
            get { return m_PacketDataManager; }
            set { m_PacketDataManager = value; }
        }


        public DebugModeType DebugMode
        {
            get { return m_DebugMode; }
            set { m_DebugMode = value; }
        }

        public AppModule AppMode
        {
            get { return m_AppModule; }
            set { m_AppModule = value; }
        }


        /// <summary>
        /// Set to READY by the constructor; TestExecutionState below is a separate value with the
        /// same type.
        /// </summary>
        public HostState HostState
        {
            get { return m_HostState; }
            set { m_HostState = value; }
        }
        public HostState TestExecutionState
        {
            get { return m_TestExecutionState; }
            set { m_TestExecutionState = value; }
        }

        public bool Host_APIState
        {
            get { return m_Host_APIState; }
            set { m_Host_APIState = value; }
        }

        public string StatusMessage
        {
            get { return m_StatusMessage; }
            set { m_StatusMessage = value; }
        }



        public int ProgressValue
        {
            get { return m_ProgressValue; }
            set { m_ProgressValue = value; }
        }
        public PropertyBag PropertyBag
        {
            get { return m_PropertyBag; }
            set { m_PropertyBag = value; }
        }
        public ConfigurationBag ConfigurationFile
        {
            get { return m_cfgBag; }
            set { m_cfgBag = value; }
        }

        public SignalClassFactory SignalClassFactory
        {
            get { return m_SignalClassFactory; }
            set { m_SignalClassFactory = value; }
        }
        public ResultsKeeper ResultsKeeper
        {
            get { return m_ResultsKeeper; }
            set { m_ResultsKeeper = value; }
        }
        public PowerTransferInfo PowerTransferInfo
        {
            get { return _powerTransferInfo; }
            set { _powerTransferInfo = value; }
        }

        /// <summary>
        /// Offline power readings, created by whoever shows them.
        /// </summary>
        public PowerTransferOfflineInfo PowerTransOfflineInfo { get; set; }

        /// <summary>
        /// Property to get Power Data Model from Packet
        /// </summary>
        public PowerDataModel PowerDataModel
        {
            get { return _powerDataModel; }
            set { _powerDataModel = value; }
        }

        /// <summary>
        /// Property to get Impedance Data Model from Packet
        /// </summary>
        public ImpedanceDataModel ImpedanceDataModel
        {
            get { return _impedanceDataModel; }
            set { _impedanceDataModel = value; }
        }
        /// <summary>
        /// Property to get Power Data Model from Packet
        /// Model holds Plot X and Y values
        /// </summary>
        public PowerChartDataModel PowerChartDataModel
        {
            get { return _powerChartDataModel; }
            set { _powerChartDataModel = value; }
        }

        public string TempFilePath
        {
            get { return m_TempFilePath; }
            set { m_TempFilePath = value; }
        }

        public string DebugFileName
        {
            get => m_DebugFileName;
            set => m_DebugFileName = value;
        }
        #endregion
        public bool EnableUnitTestCaseData = false;
        /// <summary>
        /// Suffix added to the display name when 25 W support is on, giving for example
        /// "BRIVATRA-C3-TPT (25W-Beta)".
        /// </summary>
        public string _25WBetaName = "25W-Beta";
        public string DebugVersion = "";
        public bool WriteDMACSV = false;
        public bool IsOfflineMode = false;

        /// <summary>
        /// //public constructor
        /// </summary>
        /// <param name="strAppmode"></param>
        public Host(string strAppmode = "")
        {
            // Any failure during construction is rethrown, so the caller gets the exception and no
            // Host instance.
            try
            {
                // Metadata is read every time, but it is applied only when strAppmode contains at
                // least one colon.
                AppMetadata app_data = StaticJsonHelper.ReadBinaryFile();
                // Starts with an empty message object so the UI side has something to read before
                // the first popup.
                UIMessage = new WebUIMessage();
                m_DebugLogs = new ConcurrentQueue<string>();
                m_StatusMessage = "";
                m_ProgressValue = 0;
                m_HostState = HostState.READY;
                m_Host_APIState = false;
                // Maps the engine's bool to the connection enum: true gives CONNECTED and false
                // gives DISCONNECTED.
                WelriNo.EthernetEngine.ConnectionChanged += c => EthernetConnectionStatus = c ? EthernetConnectionState.CONNECTED : EthernetConnectionState.DISCONNECTED;
                m_DebugMode = DebugModeType.STATUS;
                // HOMEDRIVE is expected in the form "X:". An unset variable or any other length
                // falls back to drive C:, so the temp root becomes "C:\BRIVATRA\".
                string our_drive = System.Environment.GetEnvironmentVariable("HOMEDRIVE");
                if (our_drive?.Length != 2)
                {
                    our_drive = "C:";
                }
                m_TempFilePath = our_drive + "\\BRIVATRA\\";
                // An empty argument skips folder creation here and the whole metadata block, so
                // the field defaults stay in effect.
                if (strAppmode != "")
                {
                    string[] spltdata = strAppmode.Split(':');
                    if (!System.IO.Directory.Exists(m_TempFilePath))
                    {
                        System.IO.Directory.CreateDirectory(m_TempFilePath);
                    }
                    if (!System.IO.Directory.Exists(m_TempFilePath + "Temp\\"))
                    {
                        System.IO.Directory.CreateDirectory(m_TempFilePath + "Temp\\");
                    }
                 
                    // Only the number of parts is checked: "X:Y" gives two parts and applies the
                    // metadata, while "X" gives one and keeps the defaults. The entry used is
                    // chosen by app_data.ApplicationMode, not by the argument text.
                    if (spltdata.Length > 1)
                    {
                        AppDetail app_details;
                        // Looks up the details for the mode named inside the metadata itself; a
                        // missing key goes to the else branch and leaves all fields at their
                        // initial values.
                        if (app_data.ApplicationData.TryGetValue(app_data.ApplicationMode, out app_details))
                        {
                            AppMode = app_data.ApplicationMode;
                            FWversion = app_details.FWVersion;
                            UIVersion = app_details.UIVersion;
                            ELoadandPPSVersion = app_details.ELoadAndPPSVersion;
                            SWVersion = app_details.SWVersion;
                            AppPortNumber = app_details.AppPortNumber;
                            ApplicationLoc = app_details.ApplicationLoc;
                            // For example, a folder name "App\" gives "C:\BRIVATRA\App\"; the
                            // later concatenations assume the metadata value ends in a backslash.
                            AppDataFolder = m_TempFilePath + app_details.AppDataFolder;
                            AppDisplayName = app_details.AppDisplayName;
                            if (ApplicationLoc == "BRIVATRA-C3-MP-TPT")
                            {
                                BppFWversion = app_details.BppFWVersion;
                                SSBL_ShortFixtureVersion = app_details.SSBLShortFixtureVersion;
                                Is25WSupported = app_details.Is25WSupported;
                                // With 25 W support the TPT display name is fixed text plus the
                                // suffix, for example "BRIVATRA-C3-TPT (25W-Beta)"; otherwise it
                                // is ApplicationLoc unchanged.
                                UIAppmodeDisplayName = Is25WSupported ? $"BRIVATRA-C3-TPT ({_25WBetaName})" : ApplicationLoc;
                            }
                            else if (ApplicationLoc == "BRIVATRA-C3-MP-TPR")
                            {
                                ExpectedShortFixtureFWVersion = app_details.ExpectedShortFixtureFWVersion;
                                SSBL_ShortFixtureVersion = app_details.SSBLShortFixtureVersion;
                                Is25WSupported = app_details.Is25WSupported;
                                // The TPR form joins the suffix with no space, for example
                                // "BRIVATRA-C3-MP-TPR(25W-Beta)".
                                UIAppmodeDisplayName = Is25WSupported ? $"{ApplicationLoc}({_25WBetaName})" : ApplicationLoc;
                            }
                            else {
                                UIAppmodeDisplayName = ApplicationLoc;
                            }
                            
                        }
                        else
                        {
                            // This goes through FWAppObj.FWHost rather than this; the fields of
                            // this instance keep their initial values.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Host --> ApplicationMode in appconfiguration.json is incorrect; using default MPP_TPT data instead.");
                        }
                    }
                    
                }
                // Created before m_DebugFileName is set, because ClearDebugLogFile writes into
                // this folder a few steps later.
                if (!System.IO.Directory.Exists(AppDataFolder + "LogFiles\\"))
                {
                    System.IO.Directory.CreateDirectory(AppDataFolder + "LogFiles\\");
                }
                m_DebugFileName = AppDataFolder + "LogFiles\\DebugLogger.log";
                {
                    // The AppData folder must exist before the bags are built on it and before the
                    // watcher's Path is assigned.
                    if (!System.IO.Directory.Exists(AppDataFolder + "AppData\\"))
                    {
                        System.IO.Directory.CreateDirectory(AppDataFolder + "AppData\\");
                    }
                    m_PropertyBag = new PropertyBag(AppDataFolder + "AppData\\");

                    m_cfgBag = new ConfigurationBag(AppDataFolder + "AppData\\");
                    // Only LastWrite changes to this one file raise Changed, and the handler runs
                    // on a thread-pool thread.
                    File_watcher = new FileSystemWatcher();
                    File_watcher.Path = AppDataFolder + "AppData\\";
                    File_watcher.Filter = "AppConfigurationFile.json";
                    File_watcher.NotifyFilter = NotifyFilters.LastWrite;
                    // Begin watching.
                    File_watcher.EnableRaisingEvents = true;

                    // Add event handlers.
                    File_watcher.Changed += new FileSystemEventHandler(File_watcher_Changed);

                }

                // Order matters here: the packet manager and InitializePowerInfo read AppMode, so
                // they run after the metadata has been applied.
                m_SignalClassFactory = new SignalClassFactory();
                m_ResultsKeeper = new ResultsKeeper(this);
                m_RTDataManager = new GRLRTDataManager();
                m_PacketDataManager = new BrivatraPacketDataManager(AppMode);

                InitializePowerInfo();

                // Starts a fresh log, with the old one saved as a backup, before the timer begins
                // appending to it.
                ClearDebugLogFile();
                // AutoReset keeps the ticks recurring. Elapsed runs on pool threads, and ticks can
                // overlap, which is why WriteLogToFile takes DebugFileLock.
                m_DebugLogTimer = new System.Timers.Timer(100);
                m_DebugLogTimer.Elapsed += WriteLogToFile;
                m_DebugLogTimer.Enabled = true;
                m_DebugLogTimer.AutoReset = true;
                enableDebugLog = false;

                // Guards the root folder; the earlier creation of its subfolders normally builds
                // it already.
                if (!System.IO.Directory.Exists(AppDataFolder))
                {
                    System.IO.Directory.CreateDirectory(AppDataFolder);
                }
                // All app subpaths are derived here from AppDataFolder, so they follow whichever
                // metadata entry was applied above.
                FW_Location = AppDataFolder + "Firmware_Files\\";
                DirSignalPath = AppDataFolder + "SignalFiles\\";
                DirDebugFilePath = AppDataFolder + "LogFiles\\DebugLogger.log";
                DirTempreport = AppDataFolder + "Report\\TempReport";
                DirOfflinereport = AppDataFolder + "Report\\OfflineReport";
                CurrentReportFolder = AppDataFolder + "Report\\CurrentReport";
                ParentReprtFolder = "";
                DirTempreport_folder = "";
                Foldername = "";
                SavedTracePath = AppDataFolder + "SavedTraces";
                // These two add their own leading backslash, so with AppDataFolder ending in one
                // the path contains a doubled separator, which Windows path handling accepts.
                PacketLogFilePath = AppDataFolder + "\\LogFiles\\packetData.log";
                EyeDiagramFileLoc = AppDataFolder + "\\AppData\\EyeDiagram_BIST_AllBits.jpg";
                m_TestExecutionState = HostState.READY;
                if (!System.IO.Directory.Exists(DirSignalPath))
                {
                    System.IO.Directory.CreateDirectory(DirSignalPath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Each write of the watched file reloads the RF value through the app-wide host.
        /// FileSystemWatcher can raise Changed more than once for a single save, so the reload may
        /// run repeatedly.
        /// </summary>
        private void File_watcher_Changed(object sender, FileSystemEventArgs e)
        {
            FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.RF_Value, true);
        }

        /// <summary>
        /// //public method to clearDebugLogFile
        /// </summary>
        public void ClearDebugLogFile()
        {
            // Backs up the current log, then truncates it and writes a single "Run action
            // initiated" header line. Any error is swallowed, so the file may be left untouched.
            try
            {
                // Must come before the StreamWriter is opened, because opening without append
                // truncates the log and its previous contents would be lost.
                BackupDebugLogFile();
                m_DebugLogWriter = new StreamWriter(m_DebugFileName);
                m_DebugLogWriter.WriteLine("Run action initiated at " + DateTime.Now.ToString());
                m_DebugLogWriter.Close();

            }
            catch (Exception)
            {
            };
        }


        /// <summary>
        /// //private method to backup the debuglogfile
        /// </summary>
        private void BackupDebugLogFile()
        {
            try
            {
                // Builds the backup name in the same folder, for example
                // "...\LogFiles\DebugLogger.log" gives "...\LogFiles\CopyOfDebugLogger.log".
                string copy_filename = System.IO.Path.GetFileName(m_DebugFileName);
                string proper_filename = System.IO.Path.GetDirectoryName(m_DebugFileName);
                copy_filename = proper_filename + "\\CopyOf" + copy_filename;

                if (System.IO.File.Exists(copy_filename))
                {
                    // If the old backup cannot be deleted, the method returns without copying,
                    // because File.Copy without overwrite would throw on the existing file.
                    try { System.IO.File.Delete(copy_filename); } catch (Exception) { return; }
                }
                // On a first run there is no log yet, so no backup is made.
                if (System.IO.File.Exists(m_DebugFileName))
                    System.IO.File.Copy(m_DebugFileName, copy_filename);

            }
            catch (Exception)
            {
            };

        }
        /// <summary>
        /// //Wite to debugLogger
        /// </summary>
        /// <param name="objMode"></param>
        /// <param name="str"></param>
        public void WriteToDebugLogger(DebugModeType objMode, string str)
        {
            // Only queues the text; objMode is ignored and no level filtering happens here. The
            // line reaches the file on the next timer tick, about 100 ms later at most.
            try
            {
                m_DebugLogs.Enqueue(str);
            }
            catch (Exception)
            {
            };
        }
        /// <summary>
        /// //Wite to debugLogger
        /// </summary>
        /// <param name="objMode"></param>
        /// <param name="str"></param>
        public void WriteToDebugLogger(DebugModeType objMode, string str, Exception exp)
        {
            
            // Waits for another call of this overload to finish, sleeping 2 ms per pass for at
            // most about 100 passes. If the flag is still set after that, the message is dropped.
            if(m_LogWritingInProgress)
            {
                int loop=0;
                do
                {
                    System.Threading.Thread.Sleep(2);
                    loop++;
                    if(loop>100)
                    {
                        return;
                    }
                } while (m_LogWritingInProgress);
            }
            m_LogWritingInProgress = true;
            try
            {
                bool writeEnable = false;
                // DEBUG mode lets any level through; otherwise only STATUS messages pass. For
                // example, DebugMode STATUS with objMode DEBUG writes nothing.
                if (DebugMode == DebugModeType.DEBUG)
                {
                    writeEnable = true;
                }
                else if (objMode == DebugModeType.STATUS)
                {
                    writeEnable = true;
                }

                if (writeEnable)
                {
                    // Formats the exception details and queues them through the two-argument
                    // overload. A null exp or a null TargetSite throws here, the catch clears the
                    // flag, and the message is lost.
                    WriteToDebugLogger(DebugModeType.STATUS, str + "\n" + exp.Message + " \n" + exp.StackTrace + " \n" + exp.Source + " \n" + exp.TargetSite.ToString() + "\n" + exp.ToString());
                }
               
            }
            catch (Exception)
            {
                m_LogWritingInProgress = false;
            };
            // Cleared on both the normal and the failure path, so a later call does not wait out
            // the full loop.
            m_LogWritingInProgress = false;

        }
        /// <summary>
        /// Serializes the timer callbacks, so two overlapping ticks never open the log file at the
        /// same time.
        /// </summary>
        private object DebugFileLock = new object();
        /// <summary>
        /// Opens the log in append mode, drains every queued line in FIFO order, then closes the
        /// file so it is not held open between ticks. Lines enqueued during the drain are written
        /// in the same pass if TryDequeue sees them.
        /// </summary>
        private void WriteLogToFile(object source, ElapsedEventArgs e)
        {
            lock (DebugFileLock)
            {
                try
                {

                    string strDatee = "";
                    m_DebugLogWriter = new StreamWriter(m_DebugFileName, true);
                    while (m_DebugLogs.TryDequeue(out strDatee))
                    {
                        // String.ToString with a culture returns the same string, so the en-US
                        // culture does not change the text.
                        m_DebugLogWriter.WriteLine(strDatee.ToString(new CultureInfo("en-US")));
                    }
                }

                catch (Exception) { };
                m_DebugLogWriter.Close();

            }
        }
        /// <summary>
        /// Handoff to the web UI: a new object is assigned for each popup, and IsValid tells the UI
        /// whether it should be shown.
        /// </summary>
        public WebUIMessage UIMessage { get; set; } = null;
        /// <summary>
        /// The responder sets HasResponse, and ResponseButton for the first overload, on this
        /// object; the ShowMessage loops poll it.
        /// </summary>
        public WebUIMessageReply UIMessageResponse { get; set; } = null;

        /// <summary>
        /// Incremented for each new popup, so the UI can tell a new message from a repeat of the
        /// one it already shows.
        /// </summary>
        public int messageBoxIndex = 0;
        /// <summary>
        /// Publishes a popup and, unless waitForResponse is false, blocks the calling thread in 500
        /// ms steps with no timeout until a reply arrives. For coil prompts it can request an auto
        /// close based on the coil-detect counter. If waitForResponse is false it returns None at
        /// once and the popup stays published.
        /// </summary>
        public DialogResult ShowMessage(string strMsg, string strMsgTitle = null,
            MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK, MessageBoxIcon messageBoxIcon = MessageBoxIcon.Information,
            MessageBoxDefaultButton messageBoxDefaultButton = MessageBoxDefaultButton.Button1,
            MessageBoxOptions messageBoxOptions = MessageBoxOptions.DefaultDesktopOnly, bool waitForResponse = true, List<string> comboBoxEntries = null,
            bool Istextboxrequired = false, int timer = -1, bool enablePopup = false, string backGroundColor = "", bool enableLog = false)
        {
            strMsgTitle = strMsgTitle ?? AppDisplayName;
            if (enableLog)
                WriteToDebugLogger(DebugModeType.STATUS, strMsg);
            DialogResult dialogResult = DialogResult.OK;
            try

            {
                int countTime = 0;
                // Snapshot of the coil-detect counter; the auto-close checks below compare the
                // current value against it.
                int prviouscoilstate = this.RTDataManager.iCoilRemoveDetect;
                // Created with IsValid false and switched to true only after a fresh reply object
                // is in place, so the UI never sees the new message paired with a stale reply.
                UIMessage = new WebUIMessage() { IsValid = false, Buttons = messageBoxButtons, DefaultButton = messageBoxDefaultButton, Icon = messageBoxIcon, Message = strMsg, Title = strMsgTitle, Index = ++messageBoxIndex, ComboBoxEntries = comboBoxEntries, shouldTextBoxBeAdded = Istextboxrequired, timer = timer, enableTimerOKButton = enablePopup, backgroundColor = backGroundColor };
                UIMessageResponse = new WebUIMessageReply() { HasResponse = false };
                UIMessage.IsValid = true;
                if (!waitForResponse)
                    return DialogResult.None;
                while (!UIMessageResponse.HasResponse)
                {
                    Thread.Sleep(500);
                    // Re-asserts visibility on each pass in case the other side cleared it before
                    // answering.
                    if (!UIMessage.IsValid) UIMessage.IsValid = true;
                    // Remove-coil prompt: the check first runs on about the twelfth pass, around 6
                    // s in, since countTime must exceed 10. An unchanged counter sets
                    // IsAutoClosePopUp; a changed one resets the snapshot and restarts the count.
                    // The loop itself still ends only when HasResponse is set.
                    if (strMsg.Contains("remove the coil from the base station"))
                    {
                        if (countTime > 10)
                        {
                            if (prviouscoilstate == RTDataManager.iCoilRemoveDetect)
                            {
                                UIMessage.IsAutoClosePopUp = true;
                            }
                            else
                            {
                                prviouscoilstate = this.RTDataManager.iCoilRemoveDetect;
                                countTime = 0;
                            }
                        }
                    }
                    else if (strMsg.Contains("place the Coil") || strMsg.Contains("Please click OK"))
                    {
                        if (countTime > 10)
                        {
                            // Place-coil or click-OK prompt: here auto close is requested when the
                            // counter has risen above the snapshot; otherwise the snapshot and the
                            // count start over.
                            if (RTDataManager.iCoilRemoveDetect > prviouscoilstate)
                            {
                                UIMessage.IsAutoClosePopUp = true;
                            }
                            else
                            {
                                prviouscoilstate = RTDataManager.iCoilRemoveDetect;
                                countTime = 0;
                            }
                        }
                    }
                    countTime++;
                }
                // Hides the popup and blanks its text before returning the responder's button,
                // cast to DialogResult.
                UIMessage.IsValid = false;
                UIMessage.Message = "";
                return (DialogResult)this.UIMessageResponse.ResponseButton;
            }
            catch (Exception)
            {

            }
            // Reached only when an exception is swallowed, in which case the result is OK.
            return dialogResult;
        }

        /// <summary>
        /// Image variant: visible immediately, with no auto-close logic and no timeout. It returns
        /// the whole reply object, or null if an exception occurs.
        /// </summary>
        public WebUIMessageReply ShowMessage(string strMsg, string image,
            string strMsgTitle,
            MessageBoxButtons msgBtn = MessageBoxButtons.OK, MessageBoxIcon msgIcon = MessageBoxIcon.Information,
            MessageBoxDefaultButton messageBoxDefaultButton = MessageBoxDefaultButton.Button1)
        {
            strMsgTitle = strMsgTitle ?? AppDisplayName;
            try
            {
                UIMessage = new WebUIMessage() { IsValid = true, Buttons = msgBtn, DefaultButton = messageBoxDefaultButton, Icon = msgIcon, ImageName = image, Message = strMsg, Title = strMsgTitle, Index = ++messageBoxIndex };
                UIMessageResponse = new WebUIMessageReply() { HasResponse = false };
                while (!UIMessageResponse.HasResponse)
                {
                    Thread.Sleep(500);
                }
                UIMessage.IsValid = false;
                UIMessage.Message = "";
                return UIMessageResponse;
            }
            catch (Exception)
            {

            }
            return null;
        }
        /// <summary>
        /// Combo-box variant: behaves like the image overload, but with a fixed OK button and the
        /// given entries attached to the message.
        /// </summary>
        public WebUIMessageReply ShowMessage(string strMsg, string image,
            string strMsgTitle,
            List<string> comboBoxEntries)
        {
            strMsgTitle = strMsgTitle ?? AppDisplayName;
            try
            {
                UIMessage = new WebUIMessage() { IsValid = true, Buttons = MessageBoxButtons.OK, DefaultButton = MessageBoxDefaultButton.Button1, Icon = MessageBoxIcon.Information, ImageName = image, Message = strMsg, Title = strMsgTitle, Index = ++messageBoxIndex, ComboBoxEntries = comboBoxEntries };
                UIMessageResponse = new WebUIMessageReply() { HasResponse = false };
                while (!UIMessageResponse.HasResponse)
                {
                    Thread.Sleep(500);
                }
                UIMessage.IsValid = false;
                UIMessage.Message = "";
                return UIMessageResponse;
            }
            catch (Exception)
            {

            }
            return null;
        }


        /// <summary>
        /// Dynamic pop-up window with different type applications(Different Inputs)
        /// </summary>
        /// <param name="strMsg"></param>
        /// <param name="image"></param>
        /// <param name="strMsgTitle"></param>
        /// <param name="enableCustomUserInputs"></param>
        /// <param name="textboxLable"></param>
        /// <returns></returns>
        public WebUIMessage ShowMessageCustom_Inputs(string strMsg, string image,
           string strMsgTitle, bool enableCustomUserInputs = false, Dictionary<string, string> textboxLable = null)
        {
            // Blocks like the other variants but returns the message object rather than the reply,
            // the same object whose customInputValues was handed to the UI.
            strMsgTitle = strMsgTitle ?? AppDisplayName;
            try
            {
                UIMessage = new WebUIMessage() { IsValid = true, Buttons = MessageBoxButtons.OK, DefaultButton = MessageBoxDefaultButton.Button1, Icon = MessageBoxIcon.Information, ImageName = image, Message = strMsg, Title = strMsgTitle, Index = ++messageBoxIndex, enableCustomUserInputs = enableCustomUserInputs, customInputValues = textboxLable };
                UIMessageResponse = new WebUIMessageReply() { HasResponse = false };
                while (!UIMessageResponse.HasResponse)
                {
                    Thread.Sleep(500);
                }
                UIMessage.IsValid = false;
                UIMessage.Message = "";
                return UIMessage;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Replaces the visible message without a new reply and without waiting. A ShowMessage loop
        /// that is already waiting keeps polling the same reply, and its final reset clears
        /// whichever message is current then.
        /// </summary>
        public void UpdateMessageBox(string strMsg, string strMsgTitle)
        {
            strMsgTitle = strMsgTitle ?? AppDisplayName;
            try
            {
                UIMessage = new WebUIMessage() { IsValid = true, Buttons = MessageBoxButtons.OK, DefaultButton = MessageBoxDefaultButton.Button1, Icon = MessageBoxIcon.Information, ImageName = "", Message = strMsg, Title = strMsgTitle, Index = ++messageBoxIndex, ComboBoxEntries = new List<string>() };
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Works through FWAppObj.FWHost rather than this. After timer milliseconds it requests
        /// auto close and sets HasResponse itself, so with the default 5000 the loop ends on the
        /// first 500 ms pass past 5 s, around the eleventh.
        /// </summary>
        public DialogResult ShowMessage_Timer(string strMsg, int timer = 5000, string strMsgTitle = null,
          MessageBoxButtons msgBtn = MessageBoxButtons.OK)
        {
            strMsgTitle = strMsgTitle ?? FWAppObj.FWHost.AppDisplayName;

            string strMsgRep = strMsg;
            DialogResult dialogResult = DialogResult.OK;

            try
            {
                FWAppObj.FWHost.UIMessage = new WebUIMessage() { Buttons = msgBtn, DefaultButton = MessageBoxDefaultButton.Button1, Icon = MessageBoxIcon.Information, Message = strMsgRep, Title = strMsgTitle, Index = ++FWAppObj.FWHost.messageBoxIndex, IsAutoClosePopUp = false, IsValid = false };
                FWAppObj.FWHost.UIMessageResponse = new WebUIMessageReply() { HasResponse = false };
                FWAppObj.FWHost.UIMessage.IsValid = true;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                while (!FWAppObj.FWHost.UIMessageResponse.HasResponse)
                {
                    if (!FWAppObj.FWHost.UIMessage.IsValid) FWAppObj.FWHost.UIMessage.IsValid = true;
                    Thread.Sleep(500);
                    if (stopwatch.ElapsedMilliseconds > timer)
                    {
                        stopwatch.Stop();
                        FWAppObj.FWHost.UIMessage.IsAutoClosePopUp = true;
                        FWAppObj.FWHost.UIMessageResponse.HasResponse = true;
                    }
                }
                FWAppObj.FWHost.UIMessage.IsValid = false;
                FWAppObj.FWHost.UIMessage.Message = "";
                // On timeout no button has been set on the reply, so the value returned is
                // whatever ResponseButton holds by default.
                return (DialogResult)FWAppObj.FWHost.UIMessageResponse.ResponseButton;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "ShowMessage_Timer : " + Convert.ToString(ex));

            }
            return dialogResult;
        }
        /// <summary>
        /// Blocks until the reply has HasResponse or holdTime elapses; when the timer fires it sets
        /// HasResponse itself. The wait loop spins without sleeping.
        /// </summary>
        public void popupResponseTimer(WebUIMessageReply currentPopup, int holdTime = 10000) //to Close pop up automatically after 10sec
        {
            int flag = 0;
            System.Timers.Timer m_verifypopUpTimer = new System.Timers.Timer(holdTime);
            m_verifypopUpTimer.AutoReset = false;
            m_verifypopUpTimer.Elapsed += (s, args) =>
            {
                // The lambda captures flag, so setting it here ends the caller's while loop from
                // the timer thread.
                flag = 1;
                currentPopup.HasResponse = true;
            };
            m_verifypopUpTimer.Start();
            while (flag == 0) //Checking popup response variable until we get 10sec of duration
            {
                if (currentPopup.HasResponse) //if popup window is responded
                {
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Returns the bytes as uppercase two-digit hex, each followed by a comma, for example
        /// [0x0A, 0xFF] gives "0A,FF,". A printLength of zero or less, or larger than the count,
        /// means the whole buffer; for example 30 bytes with printLength 10 gives the first 10. A
        /// null list is logged and gives "".
        /// </summary>
        public async Task<string> ConvertBytesToString(List<byte> bufData, int printLength = -1)
        {
            string strFinalData = string.Empty;
            try
            {
                if (printLength <= 0)
                    printLength = bufData.Count;

                if (printLength > bufData.Count)
                    printLength = bufData.Count;

                List<byte> tempBuf = new List<byte>();
                if (printLength < bufData.Count)
                {
                    tempBuf = new List<byte>(bufData.GetRange(0, printLength));
                }
                else
                {
                    tempBuf.AddRange(bufData);
                }

                // Large buffers are split into quarters formatted on pool threads, with the last
                // part taking the remainder: 10002 bytes gives 2500, 2500, 2500 and 2502. Awaiting
                // and concatenating in task order keeps the original byte order.
                if (tempBuf.Count > 10000)
                {
                    int singleBufCnt = tempBuf.Count / 4;

                    List<byte> bufOne = tempBuf.GetRange(0, singleBufCnt);
                    tempBuf.RemoveRange(0, singleBufCnt);
                    var task1 = Task<string>.Run(() => ByteToStringInHexFormat(bufOne));

                    List<byte> bufTwo = tempBuf.GetRange(0, singleBufCnt);
                    tempBuf.RemoveRange(0, singleBufCnt);
                    var task2 = Task<string>.Run(() => ByteToStringInHexFormat(bufTwo));

                    List<byte> bufThree = tempBuf.GetRange(0, singleBufCnt);
                    tempBuf.RemoveRange(0, singleBufCnt);
                    var task3 = Task<string>.Run(() => ByteToStringInHexFormat(bufThree));

                    List<byte> bufFour = tempBuf.GetRange(0, tempBuf.Count);
                    tempBuf.Clear();
                    var task4 = Task<string>.Run(() => ByteToStringInHexFormat(bufFour));

                    string strDataOne = await task1;
                    string strDataTwo = await task2;
                    string strDataThree = await task3;
                    string strDataFour = await task4;

                    strFinalData = strDataOne + strDataTwo + strDataThree + strDataFour;
                }
                else
                {
                    strFinalData = await ByteToStringInHexFormat(tempBuf);
                }
            }
            catch (Exception ex)
            {
                WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return strFinalData;
        }
        /// <summary>
        /// Contains no await, so it runs synchronously on the caller's thread; the parallelism
        /// comes only from the Task.Run wrappers above. An empty list gives "".
        /// </summary>
        private async Task<string> ByteToStringInHexFormat(List<byte> data)
        {
            string strData = string.Empty;
            try
            {
                for (int p = 0; p < data.Count; p++)
                {
                    // PadLeft adds the leading zero for values below 16, so byte 10 becomes "0A,".
                    strData += data[p].ToString("X").ToUpper().PadLeft(2, '0') + ",";
                }
            }
            catch (Exception ex)
            {
                WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex);
            }
            return strData;
        }
        public string GetCurrentDateAndTime()
        {
            string strDateTime = string.Empty;
            try
            {
                // 12-hour clock with milliseconds and an AM/PM designator. The format has a space
                // before the first slash, and in a custom format '/' is replaced by the current
                // culture's date separator.
                strDateTime = DateTime.Now.ToString("MM /dd/yyyy hh:mm:ss.fff tt") ?? "";
            }
            catch (Exception e)
            {
                WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + e);
            }
            return strDateTime;
        }

        /// <summary>
        /// Keeps only the time of day, on a 24-hour clock with microsecond precision. For example
        /// 36,000,000,000 ticks (one hour at 100 ns per tick) gives "01:00:00.000000". Ticks
        /// outside the DateTime range throw, the error is logged, and "" is returned.
        /// </summary>
        public string ConvertTicksToTimeFormat(long ticks)
        {
            string strTimestamp = string.Empty;
            try
            {
                strTimestamp = new DateTime(ticks).ToString("HH:mm:ss.ffffff");
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + e);
            }
            return strTimestamp;
        }

        #region Power Data
        /// <summary>
        /// A PowerTransferInfo is always created; the three model services are fetched only for
        /// MPP_TPT, so the other modes leave those fields null.
        /// </summary>
        private void InitializePowerInfo()
        {
            _powerTransferInfo = new AppFrameWork.PacketStreaming.PowerData.PowerTransferInfo();
            if (AppMode == AppModule.MPP_TPT)
            {
                _powerDataModel = PowerDataModel.GetPowerDataModelService(true);
                _powerChartDataModel = PowerChartDataModel.GetPowerChartDataModelService(true);
                _impedanceDataModel = ImpedanceDataModel.GetImpedanceDataModelService(true);
            }
        }
        #endregion

        /// <summary>
        /// Writes a header row of column names and then one line per row, overwriting any existing
        /// file. Fields are their ToString text joined by commas, with no quoting or escaping;
        /// DBNull becomes an empty field. Errors are logged, not thrown.
        /// </summary>
        public void DataTableToCsv(DataTable dataTable, string filePath)
        {
            try
            {
                // Create a StreamWriter to write the CSV file
                using (var writer = new StreamWriter(filePath))
                {
                    // Write the header row
                    writer.WriteLine(string.Join(",", dataTable.Columns.Cast<DataColumn>().Select(column => column.ColumnName)));

                    // Write the data rows
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var fields = row.ItemArray.Select(field => field.ToString()).ToArray();
                        writer.WriteLine(string.Join(",", fields));
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
