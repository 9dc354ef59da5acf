using AppFrameWork.RealTimeDataModule;
using CalibLibrary;
using CalibLibrary.SysData.Data;
using CalibLibrary.SysData.Data.BaseClass;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Timers;
using System.Windows.Forms;

namespace AppFrameWork
{
    /// <summary>
    /// Several static helpers below read calibration through FWAppObj.FWHost.RTDataManager rather
    /// than through this instance. They therefore see this object's calibration only when it is the
    /// instance the host exposes.
    /// </summary>
    public class GRLRTDataManager
    {
        /// <summary>
        /// Raised through the static ResetSniffer event once from the constructor and again from
        /// every ResetDataManager call, so every subscriber hears about each new data session.
        /// </summary>
        public delegate void ResetSnifferDelegate();

        #region -> RT Data Fields ...
        public static double CableComponsation = 0.0;
        /// <summary>
        /// Keyed by MeasurementChannels. ReadDefaultCalibration fills it with piecewise segments,
        /// and Decode12BitADCValue reads it outside the MPP modes. The CSV writers read AvgGradient
        /// and ConstantOffset from it, and a missing key there throws inside their try blocks.
        /// </summary>
        private Dictionary<MeasurementChannels, CalibrationData> m_CalibrationData;
        /// <summary>
        /// Passed as the memory bank list to every SystemData_Mpp_Calib decode call.
        /// Compensate_Vrect_OCPtest looks for the first dictionary in it that holds key 0.
        /// </summary>
        public List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> m_MemBank_MPP = null;
        public List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> m_MemBank_MPP_Main = null;
        public SystemData_Mpp SystemData_Mpp_Calib = null;
        private StreamWriter m_DebugLog;
        /// <summary>
        /// Debug entries keyed by clock tick, so LogRTData writes them in tick order. Each adder
        /// checks ContainsKey first, which means a second chunk or packet with an equal tick is
        /// silently skipped.
        /// </summary>
        private SortedDictionary<long, DebugData> m_DebugData;
        /// <summary>
        /// Seconds per clock tick (10 ns, a 100 MHz tick). GetTicksForTime and GetTimeForTicks use
        /// it, and the literal 100000000.0 divisors later in the class are the same scale. Example:
        /// 1 ms becomes 100,000 ticks.
        /// </summary>
        static double m_ClkTickTimeSec = 10.0e-9;
        /// <summary>
        /// Added to the first payload index in the two C3_TPR decoders, and set back to 0 whenever
        /// a complete timestamp group is decoded.
        /// </summary>
        private int m_LsadcTimestampFragmentByteCount = 0;

        /// <summary>
        /// Coil ADC buffers queued by AddRawADCData. The timer drains it only when DMA1 decoding is
        /// requested or enabled.
        /// </summary>
        private ConcurrentQueue<AdcRawData> m_ADCRawDataCollection;
        /// <summary>
        /// Filled by AddTempRawData1 and drained only through DequeTempdata1 while a temperature
        /// chunk is being built. The data lands on Temperature_Pin40.
        /// </summary>
        private ConcurrentQueue<AdcRawData> m_TempRawDataCollection1;
        private ConcurrentQueue<AdcRawData> m_TempRawDataCollection2;
        /// <summary>
        /// Rectified ADC buffers queued by AddDCRawADCData. The timer drains them every tick,
        /// before the temperature stage that depends on them.
        /// </summary>
        private ConcurrentQueue<AdcRawData> m_DCADCRawDataCollection;
        /// <summary>
        /// Online CC-line packets wait here until the timer moves them into m_CCLinePktStore.
        /// </summary>
        private ConcurrentQueue<QIPktData> m_CCLinePackets;

        /// <summary>
        /// Hold a whole Gen2 payload in which no 0xFF sync run was found. The next read of the same
        /// stream puts these bytes in front of its own payload, so a sync run split across two DMA
        /// reads is still found.
        /// </summary>
        private List<byte> TempBufferDCADC;
        private List<byte> TempBufferACADC;

        public bool m_LogEnabled_Coil = false;
        public bool m_LogEnabled_Rect = false;
        public bool m_LogEnabled = false;
        /// <summary>
        /// Turns on ValidateHeader and ValidateChunkDataAndTimeStampInterval, but only inside the
        /// C3_TPR decoders. The Gen2 decoders never consult it.
        /// </summary>
        public bool m_SelfDiagnosisEnabled = false;
        public bool IsValidCalibrationDataRead = false;
        private bool _IsTemperatureChannelEnabled = false;
        private bool _isTemperatureStreamEnabled = false;
        /// <summary>
        /// Each entry is (raw channel id, is-rectified stream, channel). UpdateChannelInd fills it
        /// and GetMappedChannel searches it.
        /// </summary>
        public List<Tuple<int, bool, MeasurementChannels>> ChannelsMapping = null;
        /// <summary>
        /// Running sample totals per channel, added only while coil or rect logging is on.
        /// LogRTData appends them after the per-chunk lines.
        /// </summary>
        private Dictionary<int, long> m_ChannelSampleCount;
        /// <summary>
        /// Closed chunks in arrival order. The query methods binary-search these lists by
        /// TimeStamp, so they rely on timestamps rising from one chunk to the next.
        /// </summary>
        private List<RTDataChunk> m_AdcDataStore_coil;
        private List<RTDataChunk> m_AdcDataStore_Rect;
        private List<RTDataChunk> m_AdcDataStore_Temp;
        private List<RTDataChunk> m_AdcDataStoreRMSdata;
        private List<QIPktData> m_CCLinePktStore;
        private List<AuthenticationPacket> m_AuthpacketStore;

        // Chunked DMA data buffer
        private RTDataChunk m_CurrentADCChunk_AC;
        /// <summary>
        /// Replaced for every TempAddChunk the timer dequeues, filled from both temperature queues,
        /// then appended to m_AdcDataStore_Temp.
        /// </summary>
        private RTDataChunk m_CurrentTempChunk;
        /// <summary>
        /// The rectified chunk currently receiving samples; the timer locks it during decoding. The
        /// C3_TPR decoder closes it when a timestamp group arrives, and the Gen2 decoder closes it
        /// when the channel of the incoming block is already present.
        /// </summary>
        private RTDataChunk m_CurrentADCChunk_DC;
        /// <summary>
        /// Stays null after construction and is first created by ResetDataManager, or lazily in
        /// DecodeRectChunks when channel id 2 arrives. rawDataToRTDataChunks stores it and replaces
        /// it with a zero-timestamp chunk, which the next id-2 block re-seeds.
        /// </summary>
        private RTDataChunk m_CurrentADCChunk_RMS2ms;
        /// <summary>
        /// Start hint for GetDataChunkIndex, shared by all three stores. It is reset to 0 whenever
        /// it points past the store being searched.
        /// </summary>
        private int m_LastAccessedChunk = 0;
        /// <summary>
        /// Passed as the third AddChannel argument each time a channel first appears in a chunk.
        /// </summary>
        public int SAMPLE_PER_MILLISECOND = 50;
        public int Subsample_Coil = 100;
        public int Subsample_Rect = 100;
        /// <summary>
        /// Coil sample period is 24 × (Subsample_Coil + 1) ticks. With the defaults that is 24 ×
        /// 101 = 2424 ticks, or 24.24 µs, which makes iSamplingRate 41254.
        /// </summary>
        private double Tickspersample_Coil = 24.0;
        /// <summary>
        /// Rectified and temperature period in the C3_TPR path is 105 × 101 = 10605 ticks, about
        /// 106 µs. GetTicksperSample uses this value for queries in every mode.
        /// </summary>
        private double Tickspersample_Rect = 105.0;

        public int validSampleCount = -1;
        public double LS_ADC_DECODE_TIMER = 10;
        /// <summary>
        /// Size of the DMA read header. C3_TPR samples start at this byte offset, and a reported
        /// payload length is clamped to Count minus this value.
        /// </summary>
        public int LSADC_BUF_LEN_HDR = 12;
        /// <summary>
        /// One entry per closed rectified chunk, holding its timestamp and the first channel's
        /// sample count. The timer's temperature stage turns each entry into a temperature chunk
        /// aligned with that rectified chunk.
        /// </summary>
        public ConcurrentQueue<TempAddChunk> TemperatureTimestampqueue;
        /// <summary>
        /// Compared by CheckIfADCDataRead against its local retry counter.
        /// </summary>
        public int m_retryCount = 1;

        /// <summary>
        /// Its keys are treated as the configured channel set by
        /// ValidateChunkDataAndTimeStampInterval and ComputeSampleRateTicksForChannel.
        /// ResetDataManager sets it back to null.
        /// </summary>
        public Dictionary<int, BRIVATRAWfm> m_DictBrivatraWmfSignalData = null;
        /// <summary>
        /// Timestamps of the newest stored coil and rect chunks. CheckIfADCDataRead compares a
        /// requested tick against them before any sample is read.
        /// </summary>
        public long m_LastADCTimeStamp_coil = 0;
        public long m_LastADCTimeStamp_rect = 0;
        public Dictionary<MsgDecodedEnum, int> MPLA_Coil_Params_tpr_PLAP;

        public Dictionary<CoefficientData_TPR25W, int> coefficients_TPR25W;

        public Dictionary<MatedQData_TPT25W, double> MatedQConfig_TPT25W;
        public int MPLA_Coil_Params_tpt_PLAP;

        private bool enSniffer = true;
        public static event ResetSnifferDelegate ResetSniffer;

        private long m_TicksPer100Samples = 1000;

        /// <summary>
        /// Starting value for the decoded timestamp in the C3_TPR decoders. A buffer with no
        /// timestamp group keeps it, and it is 0 after reset.
        /// </summary>
        private long m_TimeStamp = 0;
        public int m_DmaReadCount = 0;
        /// <summary>
        /// Set to the store length when an out-of-order timestamp is seen, and printed in the
        /// diagnostic messages; m_DmaReadCount is only printed in the overflow message.
        /// </summary>
        private int m_DMAReadCount = 0;

        /// <summary>
        /// Incremented just before each DisplayMessage call. Because of that, the first occurrence
        /// is passed as 1, which is below the threshold of 2 and shows a message box; later ones
        /// are only logged.
        /// </summary>
        private int m_InvalidBuffCount = 0;
        private int m_InvalidTimestampCount = 0;
        private int m_MessageBoxCounterThreshold = 2;

        /// <summary>
        /// Overwritten with the absolute gap between the open chunk's timestamp and each newly
        /// decoded timestamp.
        /// </summary>
        private long TimeDiff_CoilADC = 0x95b98;
        private long TimeDiff_RectADC = 0x28f0b9;
        /// <summary>
        /// Last buffer dequeued from each temperature queue. When a queue is empty, the dequeue
        /// helpers hand this back instead, so earlier readings are reused. It starts with a null
        /// RawByteArray, which the temperature decoder checks for.
        /// </summary>
        private AdcRawData iPrevTempdata1 = null;
        private AdcRawData iPrevTempdata2 = null;
        public int iCoilRemoveDetect = 0;
        public bool EnableTempMaxValue = false;
        /// <summary>
        /// -1 until GetMaxTemp records a reading. Only updated while EnableTempMaxValue is true.
        /// </summary>
        public double MaxTemperatureValue = -1;
        public long MaxTemperatureValueTimeStamp = -1;
        public double AmbTemperatureValue = -1;
        /// <summary>
        /// False while the timer is still moving items. It is set true only when, at the end of a
        /// pass, the coil, rect and CC-line queues are all empty; the temperature queues do not
        /// count.
        /// </summary>
        public bool IsDataDequed = false;
        public int m_lastQImsgIndex = 0;

        public int mppTprBoardRev = 0;
        public bool enable_Vrect_comp_OCP_Test = false;
        public List<byte> EyeDiagramBytes = null;
        public ConcurrentQueue<List<byte>> MPPTPT_EyeDataRawQueue = null;
        public List<RTDataChunk> RTDataChunk_MPP_TPT_DMA3 = null;
        /// <summary>
        /// Copy of the last Gen2 rect DMA read whose payload held a sync run. It is logged when a
        /// sync run turns up inside sample data.
        /// </summary>
        private List<byte> prevBuffer = new List<byte>();
        /// <summary>
        /// These two flags limit the buffer dumps in IsPatternFoundInBetweenSamples to one of each
        /// per Gen2 decode call. Each call clears them at its start.
        /// </summary>
        private bool isPrevBufferPrinted = false;
        private bool isPresBufferPrinted = false;
        /// <summary>
        /// Bytes left after the rect chunk loop, because 268 or fewer remain. They are prepended to
        /// the next payload inside the loop.
        /// </summary>
        private List<byte> gen2RawDataBuffer = new List<byte>();

        /// <summary>
        /// Coil counterparts of prevBuffer and gen2RawDataBuffer.
        /// </summary>
        private List<byte> prevCoilBuffer = new List<byte>();
        private List<byte> gen2CoilRawDataBuffer = new List<byte>();
        /// <summary>
        /// Counts Gen2 DMA reads across both streams and is used only in log text. It starts at -1
        /// so the first read logs as 0.
        /// </summary>
        private int iDMACntRead = -1;

        public MPPTPTMDMA3Helper MPPTPTDMA3Decoder = null;
        private readonly ConcurrentDictionary<int, MeasurementChannels> _intToGen2ChannelEnumCache = new ConcurrentDictionary<int, MeasurementChannels>();

        /// <summary>
        /// 0 means no gap has been learned yet. ValidateChunkDataAndTimeStampInterval stores the
        /// first positive gap here.
        /// </summary>
        private long m_ExpectedTimeStampDiffrence = 0;
        #endregion

        #region -> properties
        /// <summary>
        /// Returns null rather than an empty list when no calibration is loaded.
        /// </summary>
        public List<MeasurementChannels> GetConfiguredChannles => m_CalibrationData.Keys.Count > 0 ? m_CalibrationData.Keys.ToList() : null;

        public Dictionary<MeasurementChannels, CalibrationData> ChannelCalibrationInfo => m_CalibrationData;

        public double ClockTickTime => m_ClkTickTimeSec;

        /// <summary>
        /// Samples per second on the coil channels (one sample every Tickspersample_Coil ×
        /// (Subsample_Coil + 1) clock ticks).
        /// </summary>
        public int iSamplingRate => (int)(1.0 / (Tickspersample_Coil * (Subsample_Coil + 1) * m_ClkTickTimeSec));

        /// <summary>
        /// The temperature stages run only when both TemperatureDataEnabled and
        /// TemperatureStreamEnable are true.
        /// </summary>
        public bool TemperatureDataEnabled { get => _IsTemperatureChannelEnabled; set => _IsTemperatureChannelEnabled = value; }
        public bool TemperatureStreamEnable { get => _isTemperatureStreamEnabled; set => _isTemperatureStreamEnabled = value; }

        public List<RTDataChunk> mADCDataStoreRMSdata { get => m_AdcDataStoreRMSdata; set => m_AdcDataStoreRMSdata = value; }

        public List<RTDataChunk> RTDataStore_Coil { get => m_AdcDataStore_coil; set => m_AdcDataStore_coil = value; }

        public List<RTDataChunk> RTDataStore_Rect => m_AdcDataStore_Rect;

        public List<RTDataChunk> RTDataStore_Temp => m_AdcDataStore_Temp;

        public List<QIPktData> RTCCLinePktStore => m_CCLinePktStore;
        public List<AuthenticationPacket> AuthenticationPacketStore { get => m_AuthpacketStore; set => m_AuthpacketStore = value; }

        public bool EnableSniffer { get => enSniffer; set => enSniffer = value; }
        #endregion

        #region -> Constructor
        /// <summary>
        /// Builds the queues, stores and open chunks, then fires ResetSniffer, fills the channel
        /// map, loads the default calibration and prepares the DMA3 helper.
        /// m_CurrentADCChunk_RMS2ms is left null here.
        /// </summary>
        public GRLRTDataManager()
        {
            m_CurrentADCChunk_AC = null;
            m_CurrentADCChunk_DC = null;
            m_CurrentTempChunk = null;
            m_CCLinePackets = new ConcurrentQueue<QIPktData>();

            m_ADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
            m_DCADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
            m_TempRawDataCollection1 = new ConcurrentQueue<AdcRawData>();
            m_TempRawDataCollection2 = new ConcurrentQueue<AdcRawData>();
            TemperatureTimestampqueue = new ConcurrentQueue<TempAddChunk>();
            m_CCLinePktStore = new List<QIPktData>();
            m_AuthpacketStore = new List<AuthenticationPacket>();

            m_AdcDataStore_coil = new List<RTDataChunk>();
            m_AdcDataStoreRMSdata = new List<RTDataChunk>();
            m_AdcDataStore_Rect = new List<RTDataChunk>();
            m_AdcDataStore_Temp = new List<RTDataChunk>();
            // A placeholder with a null RawByteArray. DequeTempdata1 and DequeTempdata2 can return
            // it before any temperature data arrives, and DecodeTemperatureRawData skips it.
            iPrevTempdata1 = new AdcRawData(0, null);
            iPrevTempdata2 = new AdcRawData(0, null);

            // Open chunks start with TimeStamp 0. The C3_TPR decoders drop a zero-timestamp chunk
            // instead of storing it, and the Gen2 decoders replace it with one stamped from the
            // first block.
            m_CurrentTempChunk = new RTDataChunk(0, 4000, 0);
            m_CurrentADCChunk_AC = new RTDataChunk(0, 4000, 0);
            m_CurrentADCChunk_DC = new RTDataChunk(0, 4000, 0);

            m_ChannelSampleCount = new Dictionary<int, long>();
            m_DebugData = new SortedDictionary<long, DebugData>();

            TempBufferDCADC = new List<byte>();
            TempBufferACADC = new List<byte>();
            // ResetSniffer is static, so every subscriber across instances is called.
            if (ResetSniffer != null)
                ResetSniffer();
            ChannelsMapping = new List<Tuple<int, bool, MeasurementChannels>>();
            // UpdateChannelInd appends, and this is its only call, so the map holds exactly four
            // entries.
            UpdateChannelInd();
            IsDataDequed = false;
            MaxTemperatureValue = -1;
            AmbTemperatureValue = -1;
            EyeDiagramBytes = new List<byte>();

            SystemData_Mpp_Calib = new SystemData_Mpp(HardwareBoard.VSB);
            m_MemBank_MPP = new List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>>();
            m_MemBank_MPP_Main = new List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>>();

            MPLA_Coil_Params_tpr_PLAP = new Dictionary<MsgDecodedEnum, int>();
            coefficients_TPR25W = new Dictionary<CoefficientData_TPR25W, int>();
            MatedQConfig_TPT25W = new Dictionary<MatedQData_TPT25W, double>();
            MPLA_Coil_Params_tpt_PLAP = -1;
            enable_Vrect_comp_OCP_Test = false;

            // Must run before any Decode12BitADCValue call outside the MPP modes, because that
            // path reads m_CalibrationData.
            LoadDefaultCalibration();
            // MPPTPTDMA3Decoder is null at this point, so this call creates it.
            ResetMPPTPTDMA3Data();
        }
        #endregion

        /// <summary>
        /// Starts a new data session by replacing every queue, store and open chunk with new
        /// instances instead of clearing them. Callers that kept a reference to an old list through
        /// RTDataStore_Coil and similar keep the old data. Calibration, ChannelsMapping and the
        /// learned chunk gap are kept.
        /// </summary>
        public void ResetDataManager()
        {
            m_LastAccessedChunk = 0;

            // Clears the host flags for offline scope and ADC text-file sources, so later code
            // treats the next data as live.
            FWAppObj.FWHost.isTekScopeFile = false;
            FWAppObj.FWHost.isADCTextFile = false;

            m_TimeStamp = 0;

            m_LastADCTimeStamp_coil = 0;
            m_LastADCTimeStamp_rect = 0;

            // These queues are replaced again by ClearConcurrentQues at the end of this method,
            // which also writes a log line.
            m_CCLinePackets = new ConcurrentQueue<QIPktData>();

            m_ADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
            m_DCADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
            m_TempRawDataCollection1 = new ConcurrentQueue<AdcRawData>();
            m_TempRawDataCollection2 = new ConcurrentQueue<AdcRawData>();

            TemperatureTimestampqueue = new ConcurrentQueue<TempAddChunk>();
            m_AuthpacketStore = new List<AuthenticationPacket>();

            m_CCLinePktStore = new List<QIPktData>();
            m_AdcDataStore_coil = new List<RTDataChunk>();
            m_AdcDataStore_Rect = new List<RTDataChunk>();
            m_AdcDataStore_Temp = new List<RTDataChunk>();

            m_AdcDataStoreRMSdata = new List<RTDataChunk>();

            m_CurrentADCChunk_AC = new RTDataChunk(0, 4000, 0);
            m_CurrentTempChunk = new RTDataChunk(0, 4000, 0);
            m_CurrentADCChunk_DC = new RTDataChunk(0, 4000, 0);
            // Unlike the constructor, this creates the RMS chunk, so DecodeRectChunks finds a
            // zero-timestamp chunk and stamps it from the first id-2 block.
            m_CurrentADCChunk_RMS2ms = new RTDataChunk(0, 4000, 0);

            // Left null here, so chunk validation must not run until the configured channel set is
            // assigned again.
            m_DictBrivatraWmfSignalData = null;
            iPrevTempdata1 = new AdcRawData(0, null);
            iPrevTempdata2 = new AdcRawData(0, null);
            m_ChannelSampleCount = new Dictionary<int, long>();

            TempBufferDCADC = new List<byte>();
            TempBufferACADC = new List<byte>();
            if (ResetSniffer != null)
            {
                ResetSniffer();
            }

            IsDataDequed = false;
            MaxTemperatureValue = -1;
            MaxTemperatureValueTimeStamp = -1;
            AmbTemperatureValue = -1;
            gen2CoilRawDataBuffer = new List<byte>();
            prevBuffer = new List<byte>();
            isPrevBufferPrinted = false;
            isPresBufferPrinted = false;

            prevCoilBuffer = new List<byte>();
            iDMACntRead = -1;
            gen2RawDataBuffer = new List<byte>();

            EyeDiagramBytes = new List<byte>();
            mppTprBoardRev = 0;
            ResetMPPTPTDMA3Data();
            ClearConcurrentQues();
        }

        /// <summary>
        /// Gives the DMA3 path an empty chunk list and eye-data queue. It keeps the existing
        /// decoder object if there is one and only calls ResetData on it.
        /// </summary>
        public void ResetMPPTPTDMA3Data()
        {
            RTDataChunk_MPP_TPT_DMA3 = new List<RTDataChunk>();
            MPPTPT_EyeDataRawQueue = new ConcurrentQueue<List<byte>>();

            MPPTPTDMA3Decoder = MPPTPTDMA3Decoder ?? new RealTimeDataModule.MPPTPTMDMA3Helper();
            MPPTPTDMA3Decoder.ResetData();
        }

        #region ->ADC Decode Timer events
        /// <summary>
        /// Timer callback that runs four stages in a fixed order: coil, rectified, temperature,
        /// CC-line. Temperature must come after rectified because its chunks are built from
        /// timestamps that rectified decoding queues. The coil, rect and CC-line stages stop after
        /// 101 items per tick (count passes iMax = 100), leaving the rest for later ticks. Any
        /// exception is logged and skips the remaining stages for this tick.
        /// </summary>
        public void OnADCDecodeTimerElapsed(object source, ElapsedEventArgs e)
        {
            Boolean tryDequeValue = true;
            try
            {
                int count = 0;
                int iMax = 100;
                // Coil buffers are decoded only when a test case asks for DMA1 decoding or DMA1 is
                // enabled; otherwise they stay queued.
                if (FWAppObj.FWHost.testCaseReqDma1decoding || AppController.isEnableDMA_1)
                {
                    do
                    {
                        AdcRawData adcRawData = new AdcRawData(0, null);
                        // TryDequeue overwrites the preallocated instance. On failure the loop
                        // breaks.
                        tryDequeValue = m_ADCRawDataCollection.TryDequeue(out adcRawData);
                        if (tryDequeValue)
                        {
                            IsDataDequed = false;
                            // Both streams lock the store first and then the open chunk, keeping
                            // the same nesting order.
                            lock (m_AdcDataStore_coil)
                            {
                                lock (m_CurrentADCChunk_AC)
                                {
                                    // C3_TPR buffers carry channel ids inside each 16-bit word;
                                    // every other mode uses the Gen2 block format framed by 0xFF
                                    // runs.
                                    if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                                        DecodeCoilRawData(adcRawData);
                                    else
                                        DecodeCoilRawDataForC3Gen2(adcRawData, false);

                                    count++;
                                    // The break leaves the do-while with the remaining buffers
                                    // still queued. The 101st buffer is decoded, but the raw-data
                                    // logging below is not reached for it.
                                    if (count > iMax)
                                    {
                                        break;
                                    }

                                    if (m_LogEnabled)
                                    {
                                        // DebugData.m_RawData is static, so raw buffers from every
                                        // instance end up in one list that LogRawData writes out.
                                        DebugData.m_RawData.Add(adcRawData.RawByteArray.ToList());
                                    }
                                }
                            }
                        }
                        else
                        {
                            break;
                        }

                    } while (m_ADCRawDataCollection.Count > 0);
                }

                //ADC - DCADC
                count = 0;
                // Rectified stage, run on every tick regardless of the DMA1 setting, with the same
                // 101-buffer cap.
                bool tryDequeValue2 = true;
                do
                {
                    AdcRawData adcRawData = new AdcRawData(0, null);
                    tryDequeValue2 = m_DCADCRawDataCollection.TryDequeue(out adcRawData);
                    if (tryDequeValue2)
                    {
                        IsDataDequed = false;
                        lock (m_AdcDataStore_Rect)
                        {
                            lock (m_CurrentADCChunk_DC)
                            {
                                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                                    DecodeRectRawData(adcRawData);
                                else
                                    DecodeRectifiedRawDataForC3Gen2(adcRawData);

                                count++;
                                if (count > iMax)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                } while (m_DCADCRawDataCollection.Count > 0);


                //ADC - Temp
                if (TemperatureDataEnabled && TemperatureStreamEnable && m_AdcDataStore_Rect.Count > 0)
                {
                    // Runs only when at least one rectified chunk exists. It has no per-tick cap
                    // and loops until the timestamp queue is empty.
                    count = 0;
                    do
                    {
                        TempAddChunk temStamp = null;
                        tryDequeValue = TemperatureTimestampqueue.TryDequeue(out temStamp);
                        if (tryDequeValue)
                        {
                            // Outside C3_TPR the temperature chunk uses 100 × 101 = 10100 ticks
                            // per sample, the Gen2 rect rate; C3_TPR uses 105 × 101 = 10605. The
                            // valid count is twice the rect sample count.
                            if (FWAppObj.FWHost.AppMode != AppModule.C3_TPR)
                                m_CurrentTempChunk = new RTDataChunk(temStamp.timstamp, 100 * (Subsample_Rect + 1), (temStamp.ValidSampleCountPerChannel * 2));
                            else
                                m_CurrentTempChunk = new RTDataChunk(temStamp.timstamp, (int)(Tickspersample_Rect * (Subsample_Rect + 1)), (temStamp.ValidSampleCountPerChannel * 2));
                            // Pulls samples from both temperature queues for this chunk's sample
                            // count.
                            DecodeTemperatureRawData(m_CurrentTempChunk, temStamp.ValidSampleCountPerChannel);
                            m_AdcDataStore_Temp.Add(m_CurrentTempChunk);
                        }
                        else
                        {
                            break;
                        }
                    } while (TemperatureTimestampqueue.Count > 0);
                }

                //CCLine
                count = 0;
                // CC-line packets are moved into the store in arrival order, up to 101 per tick,
                // under the store's lock.
                do
                {
                    QIPktData ccLinePkt = new QIPktData();
                    tryDequeValue = m_CCLinePackets.TryDequeue(out ccLinePkt);
                    if (tryDequeValue)
                    {
                        lock (m_CCLinePktStore)
                        {
                            m_CCLinePktStore.Add(ccLinePkt);
                            count++;
                            if (count > iMax)
                            {
                                break;
                            }
                        }
                        if (m_LogEnabled)
                        {
                            // When logging, the packet is keyed by StartTick, and a second packet
                            // with the same StartTick is not recorded.
                            if (!m_DebugData.ContainsKey(ccLinePkt.StartTick))
                                m_DebugData.Add(ccLinePkt.StartTick, new DebugData(ccLinePkt.StartTick, ccLinePkt));
                        }
                    }
                    else
                    {
                        break;
                    }
                } while (m_CCLinePackets.Count > 0);
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "OnADCDecodeTimerElapsed -> " + E);
            }

            // Null-conditional counts keep a null queue from throwing; IsDataDequed turns true
            // only when all three queues are empty.
            if (m_ADCRawDataCollection?.Count == 0 && m_CCLinePackets?.Count == 0 && m_DCADCRawDataCollection?.Count == 0)
                IsDataDequed = true;
        }

        /// <summary>
        /// Splits a captured binary file into DMA records and decodes each one as live data. Every
        /// record is a 12-byte header plus the payload length held little-endian in its first two
        /// bytes. Example: leading bytes 0x10, 0x01 give 0x0110 = 272, so the record is 284 bytes.
        /// Exceptions are swallowed.
        /// </summary>
        private AdcRawData OfflineBinDecoderWithFWHeader(bool IsACdata = false)
        {
            AdcRawData adcRawData = null;
            try
            {
                List<byte> RawBytes = File.ReadAllBytes(@"D:\temp\Run3_Rep2\TD_711\TD_711\CompleteDMA2_DC_ADC_Chunk_0_EYE.bin").ToList();
                if (IsACdata)
                    RawBytes = File.ReadAllBytes(@"D:\temp\Run3_Rep2\TD_711\TD_711\CompleteDMA1_AC_ADC_Chunk_0_EYE.bin").ToList();
                int start_Ind = 0;
                while (true)
                {
                    adcRawData = new AdcRawData(0, null);
                    // The loop ends once 12 or fewer bytes remain. The object returned is the one
                    // created at the start of the final pass, whose RawByteArray is null.
                    if (RawBytes.Count > 12)
                    {
                        int DmaCnt = 0;
                        DmaCnt = RawBytes[start_Ind];
                        DmaCnt |= (RawBytes[start_Ind + 1] << 8);
                        adcRawData.RawByteArray = RawBytes.GetRange(start_Ind, 12 + DmaCnt).ToArray();
                        RawBytes.RemoveRange(start_Ind, 12 + DmaCnt);
                    }
                    else
                    {
                        break;
                    }
                    adcRawData.Count = adcRawData.RawByteArray.Length;
                    if (IsACdata)
                    {
                        DecodeCoilRawDataForC3Gen2(adcRawData);
                    }
                    else
                    {
                        DecodeRectifiedRawDataForC3Gen2(adcRawData);
                    }
                }
            }
            catch (Exception)
            {
            }
            return adcRawData;
        }

        /// <summary>
        /// On an empty queue this hands back the previous buffer and returns false, so the caller
        /// still gets data from the last reading. A successful dequeue becomes the new fallback.
        /// </summary>
        private Boolean DequeTempdata1(out AdcRawData adcRawData)
        {
            Boolean TryDequeState = false;
            // The preallocated instance is discarded, because TryDequeue always assigns the out
            // parameter.
            adcRawData = new AdcRawData(0, null);
            TryDequeState = m_TempRawDataCollection1.TryDequeue(out adcRawData);
            if (!TryDequeState)
                adcRawData = iPrevTempdata1;
            else
                iPrevTempdata1 = adcRawData;
            return TryDequeState;
        }
        private Boolean DequeTempdata2(out AdcRawData adcRawData)
        {
            Boolean TryDequeState = false;
            adcRawData = new AdcRawData(0, null);
            TryDequeState = m_TempRawDataCollection2.TryDequeue(out adcRawData);
            if (!TryDequeState)
                adcRawData = iPrevTempdata2;
            else
                iPrevTempdata2 = adcRawData;
            return TryDequeState;
        }

        #endregion

        #region->Data addition events
        /// <summary>
        /// Add new raw ADC data to Collection
        /// </summary>
        /// <param name="count"></param>
        /// <param name="data"></param>
        public void AddRawADCData(int count, Byte[] data)
        {
            if ((data != null) && (data.Length > 0))
            {
                m_ADCRawDataCollection.Enqueue(new AdcRawData(count, data));
            }
        }

        /// <summary>
        /// Same drop rule as AddRawADCData. Bytes queued here are read only by the temperature
        /// decoder.
        /// </summary>
        public void AddTempRawData1(int count, Byte[] data)
        {
            if ((data != null) && (data.Length > 0))
            {
                m_TempRawDataCollection1.Enqueue(new AdcRawData(count, data));
            }
        }
        public void AddTempRawData2(int count, Byte[] data)
        {
            if ((data != null) && (data.Length > 0))
            {
                m_TempRawDataCollection2.Enqueue(new AdcRawData(count, data));
            }
        }
        public void AddDCRawADCData(int count, Byte[] data)
        {
            if ((data != null) && (data.Length > 0))
            {
                m_DCADCRawDataCollection.Enqueue(new AdcRawData(count, data));
            }
        }
        /// <summary>
        /// Swaps in new empty queues instead of draining them, so anything still in the old queues
        /// is discarded.
        /// </summary>
        public void ClearConcurrentQues()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Clear data collection");

            m_CCLinePackets = new ConcurrentQueue<QIPktData>();
            m_ADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
            m_DCADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
            m_TempRawDataCollection1 = new ConcurrentQueue<AdcRawData>();
            m_TempRawDataCollection2 = new ConcurrentQueue<AdcRawData>();
            TemperatureTimestampqueue = new ConcurrentQueue<TempAddChunk>();
        }

        /// <summary>
        /// Add new QIPkt to Collection
        /// </summary>
        /// <param name="ccLinePkt"></param>
        /// <param name="IsOffline"></param>
        public void AddQIMsgPkt(QIPktData ccLinePkt, Boolean IsOffline)
        {
            if (!IsOffline)
            {
                if (ccLinePkt != null)
                    m_CCLinePackets.Enqueue(ccLinePkt);
            }

            else
                m_CCLinePktStore.Add(ccLinePkt);
        }
        #endregion

        #region->  Data Decoders events

        /// <summary>
        /// C3_TPR coil decoder. After the 12-byte header, every 16-bit little-endian word carries a
        /// 4-bit channel id in its top nibble and a 12-bit sample below it. Example: bytes 0x34,
        /// 0x12 form 0x1234, which is channel 1 with value 0x234 = 564. Channel 15 starts an 8-byte
        /// timestamp group that closes the open chunk and starts the next one.
        /// </summary>
        private void DecodeCoilRawData(AdcRawData chDataArr)
        {
            // Header fields - 2 bytes spare, 2 byte data count
            if (m_SelfDiagnosisEnabled)
                ValidateHeader(chDataArr.RawByteArray);
            long iTimestamp = m_TimeStamp;
            // More than 4 bytes are required before the two length bytes are read.
            if (chDataArr.Count > 4)
            {
                byte[] rawData = chDataArr.RawByteArray;

                // The payload length is little-endian in bytes 0 and 1, e.g. 0x58, 0x00 gives 88.
                int dataBufferLength = rawData[0];
                dataBufferLength |= rawData[1] << 8;

                if (dataBufferLength > 0)
                {
                    int sampleValue = 0;
                    int channelNumber = 0;
                    // A length beyond the buffer is reported, then clamped to the payload after the header.
                    if (dataBufferLength > chDataArr.Count - LSADC_BUF_LEN_HDR)
                    {
                        m_InvalidBuffCount++;
                        DisplayMessage("Invalid buffer length reported in data streamer : " + dataBufferLength.ToString() + " bytes,", m_InvalidBuffCount, "");
                        dataBufferLength = chDataArr.Count - LSADC_BUF_LEN_HDR;
                    }
                    // Stitch the subchannel back together
                    int offset = LSADC_BUF_LEN_HDR + dataBufferLength;
                    // Advances one 16-bit word at a time. Stopping at offset - 1 keeps i + 1
                    // inside the payload.
                    for (int i = LSADC_BUF_LEN_HDR + m_LsadcTimestampFragmentByteCount; i < offset - 1; i = i + 2)
                    {
                        // Example: a high byte of 0xF2 gives channel 15 (timestamp), and 0x1A
                        // gives channel 1 with a sample high nibble of 0xA.
                        channelNumber = rawData[i + 1] >> 4;
                        sampleValue = (rawData[i + 1] & 0x0f) << 8 | rawData[i];

                        // 4 MSB 0xF then rest is timestamp
                        if (channelNumber == 15)
                        {
                            // Gathers the 8 bytes starting at this word, padding with zeros past
                            // the end of the array, so VerifyTimestamp always gets 8 bytes.
                            List<byte> lstTimestamp = new List<byte>();
                            for (int ind = i; ind < i + 8; ind++)
                            {
                                if (rawData.Length > ind)
                                    lstTimestamp.Add(rawData[ind]);
                                else
                                    lstTimestamp.Add(0);
                            }
                            // A timestamp group is valid only when the high nibble of each odd
                            // byte (1, 3, 5 and 7) is 0xF.
                            if (VerifyTimestamp(lstTimestamp))
                            {
                                if (!((i + 8) > rawData.Length))
                                {
                                    m_InvalidTimestampCount++;
                                    m_LsadcTimestampFragmentByteCount = 0;
                                    // GetTimestamp rebuilds a 48-bit tick value from the low 12
                                    // bits of each of the four words.
                                    iTimestamp = GetTimestamp(i, rawData);

                                    TimeDiff_CoilADC = Math.Abs(m_CurrentADCChunk_AC.TimeStamp - iTimestamp);
                                    // Together with the loop's own +2, this skips all 8 bytes of
                                    // the timestamp group.
                                    i = i + 6;

                                    // A timestamp lower than the open chunk's is reported but
                                    // still accepted, so the store can receive a chunk out of tick
                                    // order.
                                    if (m_CurrentADCChunk_AC.TimeStamp > iTimestamp)
                                    {
                                        m_DMAReadCount = m_AdcDataStore_coil.Count;
                                        string sMessage = "Current timestamp" + iTimestamp.ToString("X") + " previous timestamp value : " + m_CurrentADCChunk_AC.TimeStamp.ToString("X") + Environment.NewLine;
                                        sMessage = sMessage + " dma read Count " + m_DMAReadCount.ToString() + ", Invalid Timestamp Count: " + m_InvalidTimestampCount.ToString() + ", ";
                                        int iLenOfchar = rawData.Length;
                                        // Unless the InvalidTimeStampLogCompleteData property is
                                        // set, only the first 24 bytes of the buffer are dumped
                                        // into the message.
                                        if (iLenOfchar > 24 && FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.InvalidTimeStampLogCompleteData) == false)
                                            iLenOfchar = 24;
                                        sMessage += BitConverter.ToString(rawData, 0, iLenOfchar).Replace("-", " 0x");
                                        DisplayMessage("Invalid timestamp detcted in Coil streamer : ", m_InvalidTimestampCount, sMessage);
                                    }
                                }
                            }
                            else
                            {
                                // A channel-15 word that fails the check adds 2 to the open
                                // chunk's error count, and its samples are not stored.
                                if (m_CurrentADCChunk_AC != null)
                                    m_CurrentADCChunk_AC.errorcount += 2;
                            }
                            // A valid group closes the open chunk. The chunk is stored only if its
                            // TimeStamp is non-zero, so the placeholder made at construction or
                            // reset is dropped.
                            if (VerifyTimestamp(lstTimestamp))
                            {
                                if (m_CurrentADCChunk_AC != null)
                                {
                                    if (m_CurrentADCChunk_AC.TimeStamp != 0)
                                    {
                                        // Validation needs at least two stored chunks, because the
                                        // first comparison only learns the expected gap.
                                        if (m_SelfDiagnosisEnabled && m_AdcDataStore_coil.Count > 1)
                                            ValidateChunkDataAndTimeStampInterval(m_CurrentADCChunk_AC, m_AdcDataStore_coil.Last());
                                        // The stored chunk becomes the source for
                                        // m_LastADCTimeStamp_coil, which gates every later coil
                                        // query.
                                        m_AdcDataStore_coil.Add(m_CurrentADCChunk_AC);
                                        if (m_AdcDataStore_coil.Count > 0 && m_AdcDataStore_coil.Last() != null)
                                            m_LastADCTimeStamp_coil = m_AdcDataStore_coil.Last().TimeStamp;
                                        if (m_LogEnabled_Coil)
                                        {
                                            if (!m_DebugData.ContainsKey(m_CurrentADCChunk_AC.TimeStamp))
                                                m_DebugData.Add(m_CurrentADCChunk_AC.TimeStamp, new DebugData(m_CurrentADCChunk_AC.TimeStamp, m_CurrentADCChunk_AC));
                                            foreach (int iKey in m_CurrentADCChunk_AC.ChannelInfo.Keys)
                                            {
                                                RTChannelData rtChannelData = m_CurrentADCChunk_AC.ChannelInfo[iKey];
                                                if (m_ChannelSampleCount.ContainsKey(iKey))
                                                {
                                                    m_ChannelSampleCount[iKey] += rtChannelData.Data.Count;
                                                }
                                                else
                                                {
                                                    m_ChannelSampleCount.Add(iKey, rtChannelData.Data.Count);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The next chunk starts at the new timestamp with 24 ×
                                // (Subsample_Coil + 1) = 2424 ticks per sample; the byte length is
                                // passed as its third argument.
                                m_CurrentADCChunk_AC = new RTDataChunk(iTimestamp, (int)(Tickspersample_Coil * (Subsample_Coil + 1)), dataBufferLength);
                            }
                        }
                        else
                        {
                            // Raw id 0 maps to Coil_Voltage and 1 to Coil_Current. Any other id
                            // gives NONE, and only the next 25 bytes or fewer are logged.
                            var val = GetMappedChannel(channelNumber, false);
                            if (val == MeasurementChannels.Coil_Voltage || val == MeasurementChannels.Coil_Current)
                            {
                                if (m_CurrentADCChunk_AC.ChannelInfo.ContainsKey((int)val))
                                    m_CurrentADCChunk_AC.ChannelInfo[(int)val].AddPoint((ushort)sampleValue);
                                else
                                    m_CurrentADCChunk_AC.AddChannel((int)val, (ushort)sampleValue, SAMPLE_PER_MILLISECOND);
                            }
                            else
                            {
                                // The dump window is clamped to the last array index, so the hex
                                // string never reads past the buffer.
                                var offset0 = i + 25;
                                if (offset0 > rawData.Length - 1)
                                    offset0 = rawData.Length - 1;
                                Byte[] bytesOFEntireData0 = rawData;
                                var sMessage = BitConverter.ToString(rawData, i, offset0 - i);
                                sMessage = sMessage.Replace("-", " 0x");
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Invalid DMA channel detected on Coil Voltage ADC: " + sMessage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// C3_TPR rectified decoder. Words carry a 3-bit channel id and a 13-bit sample, and id 7
        /// is re-read with a 4-bit id to detect timestamp groups. Example: a high byte of 0x2A
        /// gives id 1 with a sample high part of 0x0A. 0xF3 gives id 7, then 15, which is a
        /// timestamp. 0xE5 gives id 7, then 14, and that word is neither stored nor logged.
        /// </summary>
        private void DecodeRectRawData(AdcRawData chDataArr)
        {
            // Header fields - 2 bytes spare, 2 byte data count
            if (m_SelfDiagnosisEnabled)
                ValidateHeader(chDataArr.RawByteArray);
            long iTimestamp = m_TimeStamp;
            if (chDataArr.Count > 4)
            {
                byte[] rawData = chDataArr.RawByteArray;

                int dataBufferLength = rawData[0];
                dataBufferLength |= rawData[1] << 8;
                if (dataBufferLength > 0)
                {
                    int sampleValue = 0;
                    int channelNumber = 0;
                    if (dataBufferLength > chDataArr.Count - LSADC_BUF_LEN_HDR)
                    {
                        m_InvalidBuffCount++;
                        DisplayMessage("Invalid buffer length reported in data streamer : " + dataBufferLength.ToString() + " bytes,", m_InvalidBuffCount, "");
                        dataBufferLength = chDataArr.Count - LSADC_BUF_LEN_HDR;
                    }
                    // 12 Bytes = header, EvenCh, OddCh, DMASts (4bytes)
                    int offset = LSADC_BUF_LEN_HDR + dataBufferLength;
                    for (int i = LSADC_BUF_LEN_HDR + m_LsadcTimestampFragmentByteCount; i < offset - 1; i = i + 2)
                    {
                        // Top 3 bits are the channel id and the low 5 bits of the high byte join
                        // the low byte as a 13-bit sample.
                        channelNumber = rawData[i + 1] >> 5;
                        sampleValue = (rawData[i + 1] & 0x1f) << 8 | rawData[i];

                        // 4 MSB 0xF then rest is timestamp
                        if (channelNumber == 7)
                        {
                            // Only the 4-bit id 15 starts a timestamp group. Ids 14 and 15 both
                            // look like 7 in the 3-bit view.
                            channelNumber = rawData[i + 1] >> 4;
                            sampleValue = (rawData[i + 1] & 0x0f) << 8 | rawData[i];

                            if (channelNumber == 15)
                            {
                                List<byte> lstTimestamp = new List<byte>();
                                for (int ind = i; ind < i + 8; ind++)
                                {
                                    if (rawData.Length > ind)
                                        lstTimestamp.Add(rawData[ind]);
                                    else
                                        lstTimestamp.Add(0);
                                }
                                if (VerifyTimestamp(lstTimestamp))
                                {
                                    if (!((i + 8) > rawData.Length))
                                    {
                                        m_InvalidTimestampCount++;
                                        m_LsadcTimestampFragmentByteCount = 0;
                                        iTimestamp = GetTimestamp(i, rawData);
                                        TimeDiff_RectADC = Math.Abs(m_CurrentADCChunk_DC.TimeStamp - iTimestamp);
                                        if (m_CurrentADCChunk_DC.TimeStamp > iTimestamp)
                                        {
                                            m_DMAReadCount = m_AdcDataStore_Rect.Count;
                                            string sMessage = "Current timestamp" + iTimestamp.ToString("X") + " previous timestamp value : " + m_CurrentADCChunk_DC.TimeStamp.ToString("X") + Environment.NewLine;
                                            sMessage = sMessage + " dma read Count " + m_DMAReadCount.ToString() + ", Invalid Timestamp Count :" + m_InvalidTimestampCount.ToString() + ", ";
                                            int iLenOfchar = rawData.Length;
                                            if (iLenOfchar > 24 && FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.InvalidTimeStampLogCompleteData) == false)
                                                iLenOfchar = 24;
                                            sMessage += BitConverter.ToString(rawData, 0, iLenOfchar).Replace("-", " 0x");
                                            DisplayMessage("Invalid timestamp detcted in Rectified voltage streamer : ", m_InvalidTimestampCount, sMessage);
                                        }
                                        // Unlike the coil decoder, the 8-byte skip happens inside
                                        // the length check here.
                                        i = i + 6;
                                    }
                                }
                                // Closes the open rectified chunk. Non-zero chunks are stored, and
                                // each one also feeds the temperature timestamp queue.
                                if (VerifyTimestamp(lstTimestamp))
                                {
                                    if (m_CurrentADCChunk_DC != null)
                                    {
                                        if (m_CurrentADCChunk_DC.TimeStamp != 0)
                                        {
                                            if (m_SelfDiagnosisEnabled && m_AdcDataStore_Rect.Count > 1)
                                                ValidateChunkDataAndTimeStampInterval(m_CurrentADCChunk_DC, m_AdcDataStore_Rect.Last());
                                            m_AdcDataStore_Rect.Add(m_CurrentADCChunk_DC);
                                            // Queues the chunk's timestamp and the sample count of
                                            // its first channel, which is how many samples each
                                            // temperature channel will take for its matching
                                            // chunk.
                                            if (TemperatureDataEnabled && TemperatureStreamEnable)
                                                TemperatureTimestampqueue.Enqueue(new TempAddChunk(m_CurrentADCChunk_DC.TimeStamp, m_CurrentADCChunk_DC.ChannelInfo.First().Value.Data.Count));
                                            if (m_AdcDataStore_Rect.Count > 0 && m_AdcDataStore_Rect.Last() != null)
                                                m_LastADCTimeStamp_rect = m_AdcDataStore_Rect.Last().TimeStamp;
                                            if (m_LogEnabled_Rect)
                                            {
                                                if (!m_DebugData.ContainsKey(m_CurrentADCChunk_DC.TimeStamp))
                                                    m_DebugData.Add(m_CurrentADCChunk_DC.TimeStamp, new DebugData(m_CurrentADCChunk_DC.TimeStamp, m_CurrentADCChunk_DC));
                                                foreach (int iKey in m_CurrentADCChunk_DC.ChannelInfo.Keys)
                                                {
                                                    RTChannelData rtChannelData = m_CurrentADCChunk_DC.ChannelInfo[iKey];
                                                    if (m_ChannelSampleCount.ContainsKey(iKey))
                                                    {
                                                        m_ChannelSampleCount[iKey] += rtChannelData.Data.Count;
                                                    }
                                                    else
                                                    {
                                                        m_ChannelSampleCount.Add(iKey, rtChannelData.Data.Count);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The new rectified chunk uses 105 × (Subsample_Rect + 1) =
                                    // 10605 ticks per sample.
                                    m_CurrentADCChunk_DC = new RTDataChunk(iTimestamp, (int)(Tickspersample_Rect * (Subsample_Rect + 1)), dataBufferLength);
                                }
                            }
                        }
                        else
                        {
                            // Raw id 0 maps to Rectified_Voltage and 1 to Rectified_Current. Other
                            // ids are logged with up to 25 bytes of context.
                            var val = GetMappedChannel(channelNumber, true);
                            if (val == MeasurementChannels.Rectified_Voltage || val == MeasurementChannels.Rectified_Current)
                            {
                                if (m_CurrentADCChunk_DC.ChannelInfo.ContainsKey((int)val))
                                {
                                    m_CurrentADCChunk_DC.ChannelInfo[(int)val].AddPoint((ushort)sampleValue);
                                }
                                else
                                {
                                    m_CurrentADCChunk_DC.AddChannel((int)val, (ushort)sampleValue, SAMPLE_PER_MILLISECOND);
                                }
                            }
                            else
                            {
                                var offset0 = i + 25;
                                if (offset0 > rawData.Length - 1)
                                    offset0 = rawData.Length - 1;
                                Byte[] bytesOFEntireData0 = rawData;
                                var sMessage = BitConverter.ToString(rawData, i, offset0 - i);
                                sMessage = sMessage.Replace("-", " 0x");
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Invalid DMA channel " + channelNumber.ToString() + "detected on Rectified Voltage ADC: " + sMessage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one temperature chunk from the two temperature queues. Queue 2 feeds
        /// Temperature_Pin42 and queue 1 feeds Temperature_Pin40. Each byte pair becomes first byte
        /// × 100 + second byte: bytes 25, 37 give 2537. GetMaxTemp reads that as 25.37, while
        /// Decode12BitADCValue's integer division by 100 gives 25. Exceptions are logged.
        /// </summary>
        private void DecodeTemperatureRawData(RTDataChunk rTDataChunk, int isamplecount)
        {
            try
            {
                if (TemperatureDataEnabled && TemperatureStreamEnable)
                {
                    // Target count equals the matching rectified chunk's sample count, taken from
                    // its first channel.
                    int SampleCount = isamplecount;
                    Queue<UInt16> lsADCampLeft = new Queue<UInt16>();
                    int iCounter = 0;
                    int iMaxCounter = 200;
                    do
                    {
                        AdcRawData adcRawData = null;
                        // An empty queue returns the previous buffer, so the loop keeps adding
                        // copies of the last reading until it has enough samples.
                        DequeTempdata2(out adcRawData);
                        if (adcRawData.RawByteArray != null)
                        {
                            for (int i = 0; i < adcRawData.RawByteArray.Length - 1; i += 2)
                            {
                                // The odd byte at the end of an odd-length buffer is ignored.
                                lsADCampLeft.Enqueue((UInt16)((adcRawData.RawByteArray[i]) * 100 + adcRawData.RawByteArray[i + 1]));
                            }
                        }
                        // Once more than 2 values are buffered, the maximum of everything
                        // collected so far goes to GetMaxTemp.
                        if (lsADCampLeft.Count > 2)
                        {
                            GetMaxTemp(lsADCampLeft.Max(), rTDataChunk);
                        }

                        if (iCounter > iMaxCounter)
                        {
                            break;
                        }
                    } while (lsADCampLeft.Count > 0 && lsADCampLeft.Count < SampleCount);
                    int channelNumber;
                    channelNumber = (int)MeasurementChannels.Temperature_Pin42;

                    // The collecting loop only exits with no samples at all or with at least
                    // SampleCount, so dequeuing SampleCount items here cannot run dry. Extra
                    // samples are discarded when the method returns.
                    if (lsADCampLeft.Count > 0)
                    {
                        for (int i = 0; i < SampleCount; i++)
                        {
                            if (rTDataChunk.ChannelInfo.ContainsKey(channelNumber))
                                rTDataChunk.ChannelInfo[channelNumber].AddPoint(lsADCampLeft.Dequeue());
                            else
                            {
                                rTDataChunk.AddChannel(channelNumber, lsADCampLeft.Dequeue(), SAMPLE_PER_MILLISECOND);
                            }
                        }
                    }
                    Queue<Int16> lsADCampRight = new Queue<Int16>();
                    do
                    {
                        AdcRawData adcRawData = null;
                        DequeTempdata1(out adcRawData);
                        if (adcRawData.RawByteArray != null)
                        {
                            for (int i = 0; i < adcRawData.RawByteArray.Length - 1; i += 2)
                            {
                                // Same pairing as the first pass, but stored as Int16 and cast to
                                // ushort when added to Temperature_Pin40.
                                lsADCampRight.Enqueue((Int16)((adcRawData.RawByteArray[i]) * 100 + adcRawData.RawByteArray[i + 1]));
                            }
                        }
                        if (iCounter > iMaxCounter)
                        {
                            break;
                        }
                    } while (lsADCampRight.Count > 0 && lsADCampRight.Count < SampleCount);
                    // Second pass fills Temperature_Pin40 with the same count rule as Pin42.
                    channelNumber = (int)MeasurementChannels.Temperature_Pin40;

                    if (lsADCampRight.Count > 0)
                    {
                        for (int i = 0; i < SampleCount; i++)
                        {
                            if (rTDataChunk.ChannelInfo.ContainsKey(channelNumber))
                                rTDataChunk.ChannelInfo[channelNumber].AddPoint((ushort)lsADCampRight.Dequeue());
                            else
                            {
                                rTDataChunk.AddChannel(channelNumber, (ushort)lsADCampRight.Dequeue(), SAMPLE_PER_MILLISECOND);
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "DecodeTemperatureRawData->" + E);
            }
        }

        /// <summary>
        /// Always writes errorLog followed by debugLog to the debug log. The message box is shown
        /// only while errorOccCount is below m_MessageBoxCounterThreshold, so with a threshold of 2
        /// only the first occurrence pops up.
        /// </summary>
        private void DisplayMessage(String errorLog, int errorOccCount, String debugLog)
        {
            String showMessage = errorLog + "Please report this to Example Instruments Support (support@instruments.example) along with test report and the log file (" + FWAppObj.FWHost.AppDataFolder + "LogFiles\\DebugLogger.log). You may continue to use this controller, BRIVATRA will report back if any action is required.";
            // DefaultDesktopOnly lets the box show from the timer thread without an owner window.
            if (errorOccCount < m_MessageBoxCounterThreshold)
                FWAppObj.FWHost.ShowMessage(showMessage, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            debugLog = errorLog + debugLog;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, debugLog);
        }

        /// <summary>
        /// Gen2 rectified decoder. The payload after the 12-byte header is a sequence of blocks:
        /// four 0xFF bytes, a 7-byte little-endian timestamp, a 1-byte channel id and 256 sample
        /// bytes, which adds up to the 268 in iChunkCntInByte. A read of 268 bytes or fewer is
        /// ignored. Bytes that do not finish a block are carried over to the next read.
        /// </summary>
        public void DecodeRectifiedRawDataForC3Gen2(AdcRawData chDataArr)
        {
            try
            {
                #region -> Variable Declaration
                int startIndex = 0;
                int iPatCnt = 0;
                List<byte> tempBuffer = new List<byte>();
                int iDmaCnt = 0;
                int iChunkCntInByte = 268; //iChunk
                int iChannelReadInd = 0;
                int iHeaderCntInByte = 12; //iHeader
                #endregion

                isPrevBufferPrinted = false;
                isPresBufferPrinted = false;
                // Reads of 268 bytes or fewer never enter decoding and do not advance iDMACntRead.
                if (chDataArr.Count > iChunkCntInByte)
                {
                    iDMACntRead++;
                    iDmaCnt = chDataArr.RawByteArray[0];
                    iDmaCnt |= (chDataArr.RawByteArray[1] << 8);
                    bool IsValidDMARead = false;

                    if (iDmaCnt > 0)
                    {
                        // A header length larger than the buffer drops the whole read after
                        // logging it.
                        if (iDmaCnt + iHeaderCntInByte > chDataArr.Count)
                        {
                            string value = FWAppObj.FWHost.ConvertBytesToString(chDataArr.RawByteArray.ToList(), -1)?.Result;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FWSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} having insufficient data bytes.{value}");
                        }
                        else
                        {
                            // Bytes from an earlier read that had no sync run go in front of this
                            // payload, and the holder is emptied.
                            if (TempBufferDCADC.Count > 0)
                            {
                                tempBuffer = TempBufferDCADC.ToList();
                                TempBufferDCADC = new List<byte>();
                                tempBuffer.AddRange(chDataArr.RawByteArray.ToList().GetRange(iHeaderCntInByte, iDmaCnt));
                            }
                            else
                                tempBuffer = chDataArr.RawByteArray.ToList().GetRange(iHeaderCntInByte, iDmaCnt);

                            // Decoding starts only if a 0xFF run exists somewhere; otherwise the
                            // payload is held for the next read.
                            int iCurrentPatternFoundIndex = GetPatternIndex(tempBuffer, startIndex, out iPatCnt);
                            // Check for the pattern
                            if (iCurrentPatternFoundIndex >= 0)
                            {
                                // Each pass consumes one block. DecodeRectChunks either removes
                                // the consumed bytes or moves the rest into gen2RawDataBuffer and
                                // clears tempBuffer, which ends the loop. Leftovers are prepended
                                // inside the loop so they join the current payload before the next
                                // block.
                                while (tempBuffer.Count > iChunkCntInByte)
                                {
                                    if (gen2RawDataBuffer.Count > 0)
                                    {
                                        tempBuffer.InsertRange(0, gen2RawDataBuffer);
                                        gen2RawDataBuffer.Clear();
                                    }
                                    // startIndex is passed by ref and reset to 0 after each
                                    // consumed block.
                                    DecodeRectChunks(ref startIndex, tempBuffer, iDmaCnt, iChannelReadInd, chDataArr);
                                    iChannelReadInd++;
                                }
                                // A remainder of 268 bytes or less may be the start of a block, so
                                // it waits for the next read.
                                if (tempBuffer.Count > 0)
                                {
                                    gen2RawDataBuffer.AddRange(tempBuffer);
                                    tempBuffer.Clear();
                                }

                                // Kept only as the dump that IsPatternFoundInBetweenSamples logs.
                                prevBuffer.Clear();
                                prevBuffer.AddRange(chDataArr.RawByteArray);
                            }
                            // Pattern not present - End of Buffer - Next DMA read may have complete pattern
                            else
                            {
                                // A sync-less payload is kept only if nothing is already held and
                                // it fits in 65535 bytes; otherwise it is logged and dropped.
                                if (TempBufferDCADC.Count <= 0 && tempBuffer.Count <= 65535)
                                {
                                    TempBufferDCADC.AddRange(tempBuffer);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TempBufferDCADC:-> Added Data to Subsequent Buffer");
                                }
                                else
                                {
                                    string value = FWAppObj.FWHost.ConvertBytesToString(tempBuffer, -1)?.Result;
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} not contain proper LSADC data {value}");
                                }
                            }
                        }
                        // Unlike the Gen2 coil path, this refreshes the rect timestamp that
                        // CheckIfADCDataRead compares against.
                        if (m_AdcDataStore_Rect.Count > 0 && m_AdcDataStore_Rect.Last() != null)
                            m_LastADCTimeStamp_rect = m_AdcDataStore_Rect.Last().TimeStamp;
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, nameof(DecodeRectifiedRawDataForC3Gen2) + E);
            }
        }

        /// <summary>
        /// Selects the source: offline reads captured chunk files and ignores chDataArr, while live
        /// decodes the given DMA read. Both share the block format of the Gen2 rectified decoder.
        /// </summary>
        public void DecodeCoilRawDataForC3Gen2(AdcRawData chDataArr, bool isOffline = false)
        {
            #region -> Variable Declaration
            int startIndex = 0;
            int iPatCnt = 0;
            List<byte> tempBuffer = new List<byte>();
            int iDmaCnt = 0;
            int iChunkCntInByte = 268; //iChunk
            int iChannelReadInd = 0;
            int iHeaderCntInByte = 12; //iHeader
            #endregion

            isPrevBufferPrinted = false;
            isPresBufferPrinted = false;
            try
            {
                if (isOffline)
                    DecodeCoilRawDataOffline(startIndex, iPatCnt, tempBuffer, iDmaCnt, iChunkCntInByte, iChannelReadInd, iHeaderCntInByte);
                else
                    DecodeCoilRawData(chDataArr, startIndex, iPatCnt, tempBuffer, iDmaCnt, iChunkCntInByte, iChannelReadInd, iHeaderCntInByte);
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + E);
            }

        }
        /// <summary>
        /// Offline replay. Deletes every .csv in DirSignalPath, gathers the Temp subfolder files
        /// whose names start with either prefix, and concatenates the files of each prefix into one
        /// payload with no header (iHeaderCntInByte = 0). Coil-prefixed data is decoded as coil
        /// blocks and the other prefix as rectified blocks. After each group, DMARMSDataExtraction
        /// writes the RMS CSV files.
        /// </summary>
        private void DecodeCoilRawDataOffline(int startIndex, int iPatCnt, List<byte> tempBuffer, int iDmaCnt, int iChunkCntInByte, int iChannelReadInd, int iHeaderCntInByte)
        {
            try
            {
                AdcRawData chDataArr = new AdcRawData(0, null);
                string path = Path.Combine(FWAppObj.FWHost.DirSignalPath, "Temp");
                var lstFilePatternName = new List<string> { "DMA1_AC_ADC_Chunk", "DMA2_DC_ADC_Chunk_" };

                //Delete existing converted file
                string[] lstFiles = Directory.GetFiles(FWAppObj.FWHost.DirSignalPath);
                // Only files directly under DirSignalPath are scanned, and any path containing
                // ".csv" is deleted.
                foreach (string file in lstFiles)
                {
                    if (file.Contains(".csv"))
                    {
                        File.Delete(file);
                    }
                }

                // get RawData(.bin file) read
                var files = Directory.GetFiles(path);
                // Directory.GetFiles gives no ordering guarantee, so the concatenation order is
                // the order the file system returns.
                List<string> lstFileNames = new List<string>();
                foreach (var file in files)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    if (fileInfo.Name.StartsWith(lstFilePatternName[0]) || fileInfo.Name.StartsWith(lstFilePatternName[1]))
                    {
                        lstFileNames.Add(fileInfo.FullName);
                    }
                }

                foreach (string filePatternName in lstFilePatternName)
                {
                    var fileFilterName = lstFileNames.Where(x => x.Contains(filePatternName)).ToList();
                    List<byte> lstRawdata = new List<byte>();
                    foreach (var fileName in fileFilterName)
                    {
                        var data = File.ReadAllBytes(fileName);
                        lstRawdata.AddRange(data);
                        // chDataArr is reassigned after each file, so after the loop it holds all
                        // files of the prefix.
                        chDataArr.RawByteArray = lstRawdata.ToArray();
                        chDataArr.Count = chDataArr.RawByteArray.Length;
                    }
                    if (chDataArr.Count > iChunkCntInByte)
                    {
                        iDMACntRead++;
                        // With no header, the payload length is taken as the whole buffer minus
                        // one byte.
                        iDmaCnt = chDataArr.Count - 1;
                        iHeaderCntInByte = 0;
                        bool IsValidDMARead = false;

                        if (iDmaCnt > 0)
                        {
                            if (iDmaCnt + iHeaderCntInByte > chDataArr.Count)
                            {
                                string value = FWAppObj.FWHost.ConvertBytesToString(chDataArr.RawByteArray.ToList(), -1)?.Result;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FWSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} having insufficient data bytes.{value}");
                            }
                            else
                            {
                                tempBuffer = chDataArr.RawByteArray.ToList();

                                int iCurrentPatternFoundIndex = GetPatternIndex(tempBuffer, startIndex, out iPatCnt);
                                // Check for the pattern
                                if (iCurrentPatternFoundIndex >= 0)
                                {
                                    // Leftovers from either prefix go into the coil carry-over
                                    // buffer.
                                    while (tempBuffer.Count > iChunkCntInByte)
                                    {
                                        if (gen2CoilRawDataBuffer.Count > 0)
                                        {
                                            tempBuffer.InsertRange(0, gen2CoilRawDataBuffer);
                                            gen2CoilRawDataBuffer.Clear();
                                        }
                                        // The prefix decides the block decoder:
                                        // "DMA1_AC_ADC_Chunk" is coil, "DMA2_DC_ADC_Chunk_" is
                                        // rectified.
                                        if (filePatternName == "DMA1_AC_ADC_Chunk")
                                        {
                                            DecodeCoilChunks(ref startIndex, tempBuffer, iDmaCnt, iChannelReadInd, chDataArr);
                                        }
                                        else if (filePatternName == "DMA2_DC_ADC_Chunk_")
                                        {
                                            DecodeRectChunks(ref startIndex, tempBuffer, iDmaCnt, iChannelReadInd, chDataArr);
                                        }
                                        iChannelReadInd++;
                                    }
                                    // Runs RMS extraction and CSV output over every stored RMS
                                    // chunk after each prefix group.
                                    DMARMSDataExtraction(true);
                                    if (tempBuffer.Count > 0)
                                    {
                                        gen2CoilRawDataBuffer.AddRange(tempBuffer);
                                        tempBuffer.Clear();
                                    }

                                    prevCoilBuffer.Clear();
                                    prevCoilBuffer.AddRange(chDataArr.RawByteArray);
                                }
                                else
                                {
                                    string value = FWAppObj.FWHost.ConvertBytesToString(tempBuffer, -1)?.Result;
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} not contain proper LSADC data {value}");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + E);
            }

        }
        /// <summary>
        /// Live Gen2 coil decoding. It mirrors the rectified decoder but uses TempBufferACADC and
        /// gen2CoilRawDataBuffer, and hands each block to DecodeCoilChunks.
        /// </summary>
        private void DecodeCoilRawData(AdcRawData chDataArr, int startIndex, int iPatCnt, List<byte> tempBuffer, int iDmaCnt, int iChunkCntInByte, int iChannelReadInd, int iHeaderCntInByte)
        {
            try
            {
                if (chDataArr.Count > iChunkCntInByte)
                {
                    iDMACntRead++;
                    iDmaCnt = chDataArr.RawByteArray[0];
                    iDmaCnt |= (chDataArr.RawByteArray[1] << 8);
                    bool IsValidDMARead = false;

                    if (iDmaCnt > 0)
                    {
                        if (iDmaCnt + iHeaderCntInByte > chDataArr.Count)
                        {
                            string value = FWAppObj.FWHost.ConvertBytesToString(chDataArr.RawByteArray.ToList(), -1)?.Result;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FWSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} having insufficient data bytes.{value}");
                        }
                        else
                        {
                            // Held sync-less bytes from the previous coil read are placed before
                            // this payload, and the holder is emptied.
                            if (TempBufferACADC.Count > 0)
                            {
                                tempBuffer = TempBufferACADC.ToList();
                                TempBufferACADC = new List<byte>();
                                tempBuffer.AddRange(chDataArr.RawByteArray.ToList().GetRange(iHeaderCntInByte, iDmaCnt));
                            }
                            else
                                tempBuffer = chDataArr.RawByteArray.ToList().GetRange(iHeaderCntInByte, iDmaCnt);

                            int iCurrentPatternFoundIndex = GetPatternIndex(tempBuffer, startIndex, out iPatCnt);
                            // Check for the pattern
                            if (iCurrentPatternFoundIndex >= 0)
                            {
                                // One block per pass, with carried-over coil bytes prepended
                                // first.
                                while (tempBuffer.Count > iChunkCntInByte)
                                {
                                    if (gen2CoilRawDataBuffer.Count > 0)
                                    {
                                        tempBuffer.InsertRange(0, gen2CoilRawDataBuffer);
                                        gen2CoilRawDataBuffer.Clear();
                                    }
                                    DecodeCoilChunks(ref startIndex, tempBuffer, iDmaCnt, iChannelReadInd, chDataArr);
                                    iChannelReadInd++;
                                }
                                // Up to 268 trailing bytes wait for the next coil read.
                                if (tempBuffer.Count > 0)
                                {
                                    gen2CoilRawDataBuffer.AddRange(tempBuffer);
                                    tempBuffer.Clear();
                                }

                                prevCoilBuffer.Clear();
                                prevCoilBuffer.AddRange(chDataArr.RawByteArray);
                            }
                            // Pattern not present - End of Buffer - Next DMA read may have complete pattern
                            else
                            {
                                // Same 65535-byte and single-hold limits as the rectified path.
                                if (TempBufferACADC.Count <= 0 && tempBuffer.Count <= 65535)
                                {
                                    TempBufferACADC.AddRange(tempBuffer);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TempBufferACADC:-> Added Data to Subsequent Buffer");
                                }
                                else
                                {
                                    string value = FWAppObj.FWHost.ConvertBytesToString(tempBuffer, -1)?.Result;
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} not contain proper LSADC data {value}");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + E);
            }
        }

        /// <summary>
        /// Turns every stored RMS chunk into 1 ms rows, then writes them and their averages.
        /// Batches of 200 rows give the 200 ms list. A second list starts 50 rows later, and the
        /// two are interleaved. Example with 450 rows: the first list has rows 0–199 and 200–399,
        /// the shifted one 50–249 and 250–449, and the interleaved list has 4 entries. Returns the
        /// 200-row averages when more than 100 rows exist, otherwise the 1 ms rows.
        /// </summary>
        public List<DMA2RMSInfo> DMARMSDataExtraction(bool isNot621 = true, string path = "")
        {
            List<DMA2RMSInfo> DMARMS2msInfo = new List<DMA2RMSInfo>();
            try
            {
                // Adds one row per RMS sample index of each chunk to DMARMS2msInfo, in store
                // order.
                foreach (RTDataChunk rTDataChunk in m_AdcDataStoreRMSdata)
                {
                    ValidateWriteDMADateToFile(rTDataChunk, DMARMS2msInfo); // for testing purpose
                }
                if (isNot621)
                {
                    foreach (RTDataChunk rTDataChunk in m_AdcDataStoreRMSdata)
                    {
                        WriteDMADataToFile("ADCChunk_RMS", rTDataChunk, true); // for testing purpose
                    }
                }

                // Written even when isNot621 is false, provided the WriteDMACSVData property is
                // set.
                GenerateDMARMSData("ADCChunk_RMSData_1ms", DMARMS2msInfo, isNot621);

                bool IsValidData_200 = true;
                var DMARMS200msInfo = new List<DMA2RMSInfo>();
                if (IsValidData_200)
                {
                    // Needs more than 200 rows; otherwise the 200 ms list stays empty.
                    if (DMARMS2msInfo.Count > 200)
                    {
                        DMARMS200msInfo = CalculateAverages(DMARMS2msInfo, 200);
                        GenerateDMARMSData("ADCChunk_RMSData_200ms", DMARMS200msInfo, isNot621);
                    }
                }
                bool IsValidData_100 = true;
                var DMARMS100msInfo1 = new List<DMA2RMSInfo>();
                var DMARMS100msInfo2 = new List<DMA2RMSInfo>();
                if (IsValidData_100)
                {
                    if (DMARMS2msInfo.Count > 100)
                    {
                        // Skipping 50 rows offsets these 200-row windows by 50 ms from the first
                        // set.
                        DMARMS100msInfo1 = CalculateAverages(DMARMS2msInfo.ToList().Skip(50).ToList(), 200);
                        // Zip stops at the shorter list and alternates x then y, producing window
                        // 0, shifted window 0, window 1, and so on.
                        DMARMS100msInfo2 = DMARMS200msInfo.Zip(DMARMS100msInfo1, (x, y) => new List<DMA2RMSInfo> { x, y }).SelectMany(pair => pair).ToList();
                        if (isNot621)
                        {
                            GenerateDMARMSData("ADCChunk_RMSData_100ms", DMARMS100msInfo1, isNot621);
                            GenerateDMARMSData("ADCChunk_RMSDataAvgPlotData", DMARMS100msInfo2, isNot621);
                        }
                        else
                        {
                            // Mode 621 writes only the 200-row averages to the file named by path.
                            GenerateDMARMSData_621(path, DMARMS200msInfo);
                        }
                        // With 101 to 200 rows this returns the still empty 200 ms list.
                        return DMARMS200msInfo;
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + E);
            }
            // Reached with 100 rows or fewer, or after an exception.
            return DMARMS2msInfo;
        }
        /// <summary>
        /// Averages consecutive, non-overlapping batches of batchSize rows. Integer division drops
        /// a short final batch: 450 rows with batch size 200 give 2 averages and the last 50 rows
        /// are ignored. Each average keeps the first and last row timestamps and the mean
        /// timestamp.
        /// </summary>
        private List<DMA2RMSInfo> CalculateAverages(List<DMA2RMSInfo> DMARMSInfoList, int batchSize)
        {
            List<DMA2RMSInfo> DMARMSoutInfoList = new List<DMA2RMSInfo>();
            // An input shorter than batchSize yields no batches and an empty list.
            int totalBatches = DMARMSInfoList.Count / batchSize;
            try
            {
                for (int i = 0; i < totalBatches; i++)
                {
                    var batch = DMARMSInfoList.Skip(i * batchSize).Take(batchSize);

                    double averageTimestamp = batch.Average(item => item.TimeStamp);
                    double AveragerectVol = batch.Average(item => item.rectVoltage);
                    double AveragerectCurr = batch.Average(item => item.rectCurrent);
                    double AveragecoilVol = batch.Average(item => item.coilVoltage);
                    double AveragecoilCurr = batch.Average(item => item.coilCurrent);
                    double AveragevoltValrectVoltage = batch.Average(item => item.voltValrectVoltage);
                    double AveragevoltValrectCurrent = batch.Average(item => item.voltValrectCurrent);
                    double AveragevoltValcoilVoltage = batch.Average(item => item.voltValcoilVoltage);
                    double AveragevoltValcoilCurrent = batch.Average(item => item.voltValcoilCurrent);
                    double AveragevDecodedvoltValrectVoltage = batch.Average(item => item.DecodedvoltValrectVoltage);
                    double AveragevDecodedvoltValrectCurrent = batch.Average(item => item.DecodedvoltValrectCurrent);
                    double AveragevDecodedvoltValcoilVoltage = batch.Average(item => item.DecodedvoltValcoilVoltage);
                    double AveragevDecodedvoltValcoilCurrent = batch.Average(item => item.DecodedvoltValcoilCurrent);
                    double AveragePDC = batch.Average(item => item.PDC);
                    double AveragePloss = batch.Average(item => item.Ploss);
                    double AveragePEST = batch.Average(item => item.PEST);

                    // The uint count fields are truncated when cast from the averaged doubles,
                    // e.g. 2049.9 becomes 2049.
                    DMA2RMSInfo AverageVal = new DMA2RMSInfo
                    {
                        TimeStamp = batch.FirstOrDefault().TimeStamp,
                        stopTimeStamp = batch.Last().TimeStamp,
                        averagedTimeStamp = averageTimestamp,
                        rectVoltage = (uint)AveragerectVol,
                        voltValrectVoltage = AveragevoltValrectVoltage,
                        DecodedvoltValrectVoltage = AveragevDecodedvoltValrectVoltage,
                        rectCurrent = (uint)AveragerectCurr,
                        voltValrectCurrent = AveragevoltValrectCurrent,
                        DecodedvoltValrectCurrent = AveragevDecodedvoltValrectCurrent,
                        coilVoltage = (uint)AveragecoilVol,
                        voltValcoilVoltage = AveragevoltValcoilVoltage,
                        DecodedvoltValcoilVoltage = AveragevDecodedvoltValcoilVoltage,
                        coilCurrent = (uint)AveragecoilCurr,
                        voltValcoilCurrent = AveragevoltValcoilCurrent,
                        DecodedvoltValcoilCurrent = AveragevDecodedvoltValcoilCurrent,
                        PDC = AveragePDC,
                        Ploss = AveragePloss,
                        PEST = AveragePEST
                    };

                    DMARMSoutInfoList.Add(AverageVal);
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + E);
            }
            return DMARMSoutInfoList;
        }
        /// <summary>
        /// Finds the first run of four 0xFF bytes at or after startIndex that is followed by one
        /// more byte. It returns the run's start index and sets iPatCnt to 4. Example: FF FF FF FF
        /// 12 at index 0 gives 0; FF FF FF 12 resets and keeps looking. A run of four 0xFF bytes at
        /// the very end is not found, because confirmation needs the following byte. -1 means not
        /// found or empty input.
        /// </summary>
        private int GetPatternIndex(List<byte> rawData, int startIndex, out int iPatCnt)
        {
            int iPatternFoundAt = -1;
            iPatCnt = 0;
            try
            {
                int iPattern = 4;
                if (!Null_Empty_Check_For_RawData(rawData))
                {
                    int iPatternCnt = 0;
                    for (int iInd = startIndex; iInd < rawData.Count; iInd++)
                    {
                        // A fifth 0xFF also confirms a run, so longer runs are reported at their
                        // first byte.
                        if (rawData[iInd] == 255)
                        {
                            if (iPatternCnt == iPattern)
                            {
                                iPatternFoundAt = iInd - iPatternCnt;
                                iPatCnt = iPatternCnt;
                                break;
                            }
                            iPatternCnt++;
                        }
                        else
                        {
                            // A non-0xFF byte after exactly four 0xFF confirms the run; after
                            // fewer, the count starts over.
                            if (iPatternCnt == iPattern)
                            {
                                iPatternFoundAt = iInd - iPatternCnt;
                                iPatCnt = iPatternCnt;
                                break;
                            }
                            else
                                iPatternCnt = 0;
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + E);
            }
            return iPatternFoundAt;
        }
        /// <summary>
        /// Returns true when the list is null or empty, and logs which. Callers go on only when it
        /// returns false.
        /// </summary>
        private bool Null_Empty_Check_For_RawData(List<byte> rawData)
        {
            bool isValid = false;
            try
            {
                if (rawData != null)
                {
                    if (rawData.Count == 0)
                    {
                        isValid = true;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + "rawData count is zero");
                    }
                }
                else
                {
                    isValid = true;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_SWSignalStream.ToString() + "rawData object is null");
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream.ToString() + E);
            }

            return isValid;
        }

        #region -> offline testcases
        /// <summary>
        /// Appends every channel of a chunk to its own CSV under DirTempreport\ReferenceData, only
        /// when the host's WriteDMACSV flag is set. Files roll over at 50 MB through
        /// GetNextFileName, and a header is written only when a new file is started.
        /// </summary>
        private void WriteDMADataToFile(string rootFileName, RTDataChunk rTDataChunk, bool isRMS2msData = false)
        {
            try
            {
                bool isEnabled = FWAppObj.FWHost.WriteDMACSV;
                if (isEnabled)
                {
                    string dmaCSVTestPath = FWAppObj.FWHost.DirTempreport + "\\ReferenceData";
                    // Check if directory exists
                    if (!Directory.Exists(dmaCSVTestPath))
                    {
                        Directory.CreateDirectory(dmaCSVTestPath);
                    }
                    foreach (KeyValuePair<int, RTChannelData> channelData in rTDataChunk.ChannelInfo)
                    {
                        // Define the file path for the new chunk
                        string fn = string.Format("{0}\\_{1}_Channel{2}", dmaCSVTestPath, rootFileName, channelData.Key);
                        // Picks the first file of this series that is still under 50 MB.
                        string filepath = GetNextFileName(fn, 50);

                        // Check if the file already exists to avoid overwriting
                        if (!File.Exists(filepath))
                        {
                            // Write the header only if it's a new file
                            if (!isRMS2msData)
                                File.WriteAllText(filepath, "TimeStamp ,TimeStampUpdate ,Data ,VoltageValue,ADCDecodedValue, RawData ,DecodedData");
                            else
                            {
                                File.WriteAllText(filepath, "TimeStamp ,TimeStampUpdate,Data,VoltageValue,ADCDecodedValue");
                            }
                            File.AppendAllText(filepath, Environment.NewLine);
                        }
                        // Use a StreamWriter to append data
                        using (StreamWriter writer = new StreamWriter(filepath, true))
                        {
                            if (!isRMS2msData)
                                WriteDataToCSV(rTDataChunk, channelData, writer);
                            else
                                WriteDataToCSVRMS2ms(rTDataChunk, channelData, writer);
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{MethodBase.GetCurrentMethod().Name}- {E}");
            }
        }
        /// <summary>
        /// Returns the current 50 MB-limited CSV for rootFileName, writing the header first if the
        /// file is new. It does not create the ReferenceData folder.
        /// </summary>
        private string CreateChunkCSV(string rootFileName, int size = 50)
        {
            string fn = FWAppObj.FWHost.DirTempreport + "\\ReferenceData" + "\\_" + rootFileName;
            string filepath = GetNextFileName(fn, size);

            // Check if the file already exists to avoid overwriting
            if (!File.Exists(filepath))
            {
                // Write the header only if it's a new file
                File.WriteAllText(filepath, "TimeStamp ,RectVoltageData,RectVoltageValue,RectVoltageADCDecodedValue,RectCurrentData,RectCurrentValue,RectCurrentADCDecodedValue,CoilVoltageData,CoilVoltageValue,CoilVoltageADCDecodedValue,CoilCurrentData,CoilCurrentValue,CoilCurrentADCDecodedValue,Pdc,Ploss,PEST");
                File.AppendAllText(filepath, Environment.NewLine);
            }
            return filepath;
        }
        /// <summary>
        /// Writes one CSV row per RMS row. The non-short-circuit | evaluates both flags; output
        /// happens when either is true. The target file is re-resolved before every row, so a long
        /// list rolls over to the next file once 50 MB is reached.
        /// </summary>
        private void GenerateDMARMSData(string rootFileName, List<DMA2RMSInfo> DMARMS2msInfo, bool isNot621)
        {
            try
            {
                bool isEnabled = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.WriteDMACSVData);
                if (isNot621 | isEnabled)
                {
                    string filepath = CreateChunkCSV(rootFileName, 50);
                    for (int i = 0; i < DMARMS2msInfo.Count; i++)
                    {
                        // Opening a StreamWriter per row keeps the size check current, at the cost
                        // of one open and close per row.
                        filepath = CreateChunkCSV(rootFileName, 50);

                        // Use a StreamWriter to append data
                        using (StreamWriter writer = new StreamWriter(filepath, true))
                        {
                            writer.WriteLine(string.Format("{0},", DMARMS2msInfo[i].TimeStamp)
                            + string.Format("{0},{1},{2},", DMARMS2msInfo[i].rectVoltage, DMARMS2msInfo[i].voltValrectVoltage, DMARMS2msInfo[i].DecodedvoltValrectVoltage)
                                + string.Format("{0},{1},{2},", DMARMS2msInfo[i].rectCurrent, DMARMS2msInfo[i].voltValrectCurrent, DMARMS2msInfo[i].DecodedvoltValrectCurrent)
                                + string.Format("{0},{1},{2},", DMARMS2msInfo[i].coilVoltage, DMARMS2msInfo[i].voltValcoilVoltage, DMARMS2msInfo[i].DecodedvoltValcoilVoltage)
                                + string.Format("{0},{1},{2},", DMARMS2msInfo[i].coilCurrent, DMARMS2msInfo[i].voltValcoilCurrent, DMARMS2msInfo[i].DecodedvoltValcoilCurrent)
                                + string.Format("{0},{1},{2}", DMARMS2msInfo[i].PDC, DMARMS2msInfo[i].Ploss, DMARMS2msInfo[i].PEST));
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{MethodBase.GetCurrentMethod().Name}- {E}");
            }
        }
        /// <summary>
        /// Writes the 200 ms rows for mode 621, overwriting the file at rootFileName. Each row's
        /// stop time is the next row's averaged time.
        /// </summary>
        private void GenerateDMARMSData_621(string rootFileName, List<DMA2RMSInfo> DMARMS2msInfo)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(rootFileName))
                {
                    writer.WriteLine("Time Stamp (ms),Stop Time (ms),Estimated Transmitted Power Value (W)");
                    for (int i = 0; i < DMARMS2msInfo.Count; i++)
                    {
                        if (i + 1 < DMARMS2msInfo.Count)
                        {
                            writer.WriteLine(string.Format("{0},{1},{2}", DMARMS2msInfo[i].averagedTimeStamp, DMARMS2msInfo[i + 1].averagedTimeStamp, DMARMS2msInfo[i].PEST));
                        }
                        else
                        {
                            // The last row has no successor, so its stop time is its start plus
                            // 0.2 s, one 200-row window of 1 ms rows.
                            writer.WriteLine(string.Format("{0},{1},{2}", DMARMS2msInfo[i].averagedTimeStamp, (DMARMS2msInfo[i].averagedTimeStamp + 0.2), DMARMS2msInfo[i].PEST));
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "QiTestEngine_BPP_201 -> Estimated Transmitted Power Value Generation" + E);
            }
        }
        /// <summary>
        /// Turns one RMS chunk into rows: row i takes element i of each channel's lsRMS2msData.
        /// Channel positions 0 to 3, in ChannelInfo enumeration order, are read as rectified
        /// voltage, rectified current, coil voltage and coil current. Each value is converted both
        /// by gradient and offset and by Decode12BitADCValue, then power figures are derived.
        /// Exceptions stop the chunk partway and are logged.
        /// </summary>
        private void ValidateWriteDMADateToFile(RTDataChunk rTDataChunk, List<DMA2RMSInfo> DMARMS2msInfo)
        {
            try
            {
                Dictionary<MeasurementChannels, CalibrationData> dicCalibrationData = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo;
                List<List<uint>> lstCurrentRMS2msData = new List<List<uint>>();
                // The order these lists are added in decides which channel each position j stands
                // for below.
                foreach (KeyValuePair<int, RTChannelData> channelData in rTDataChunk.ChannelInfo)
                {
                    int key = channelData.Key;
                    RTChannelData rtdata = channelData.Value;
                    var data = rtdata.lsRMS2msData;
                    lstCurrentRMS2msData.Add(data);
                }
                double voltValcoilVoltage = 0, decodedecodedrectVoltage = 0, decodedCoilCurrent, PEST, PDC, Ploss;
                // Both configuration offsets are divided by 1000 and later subtracted from the
                // power estimate; e.g. 100 and 50 remove 0.15.
                double voltValrectVoltage_Coeff = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Offset1) / 1000.0;
                double voltValrectCurrent_Coeff = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Offset2) / 1000.0;

                // Row count comes from the first channel's list.
                for (int i = 0; i < lstCurrentRMS2msData[0].Count; i++)
                {
                    UInt32 rectVoltage = 0, rectCurrent = 0, coilVoltage = 0, coilCurrent = 0;
                    double voltValrectVoltageA = 0, voltValrectCurrentA = 0, voltValcoilVoltageA = 0, voltValcoilCurrentA = 0;
                    double DecodedvoltValrectVoltage = 0, DecodedvoltValrectCurrent = 0, decodedvoltValcoilVoltage = 0, DecodedvoltValcoilCurrent = 0;
                    for (int j = 0; j < lstCurrentRMS2msData.Count; j++)
                    {
                        UInt32 data = lstCurrentRMS2msData[j][i];
                        MeasurementChannels channelList = MeasurementChannels.Rectified_Voltage;
                        if (j == 0) { channelList = MeasurementChannels.Rectified_Voltage; rectVoltage = data; }
                        if (j == 1) { channelList = MeasurementChannels.Rectified_Current; rectCurrent = data; }
                        if (j == 2) { channelList = MeasurementChannels.Coil_Voltage; coilVoltage = data; }
                        if (j == 3) { channelList = MeasurementChannels.Coil_Current; coilCurrent = data; }

                        double gradient_MPP = dicCalibrationData[channelList].AvgGradient;
                        double offset = dicCalibrationData[channelList].ConstantOffset;
                        voltValcoilVoltage = GetVoltageValue_MPP(data, offset, gradient_MPP);
                        // The Decode12BitADCValue result, not the gradient value, feeds the power
                        // calculation.
                        decodedecodedrectVoltage = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue((int)channelList, (int)data);
                        if (j == 0)
                        {
                            channelList = MeasurementChannels.Rectified_Voltage;
                            voltValrectVoltageA = voltValcoilVoltage;
                            DecodedvoltValrectVoltage = decodedecodedrectVoltage;
                        }
                        if (j == 1)
                        {
                            channelList = MeasurementChannels.Rectified_Current;
                            voltValrectCurrentA = voltValcoilVoltage;
                            DecodedvoltValrectCurrent = decodedecodedrectVoltage;
                        }
                        if (j == 2)
                        {
                            channelList = MeasurementChannels.Coil_Voltage;
                            voltValcoilVoltageA = voltValcoilVoltage;
                            decodedvoltValcoilVoltage = decodedecodedrectVoltage;
                        }
                        if (j == 3)
                        {
                            channelList = MeasurementChannels.Coil_Current;
                            voltValcoilCurrentA = voltValcoilVoltage;
                            DecodedvoltValcoilCurrent = decodedecodedrectVoltage;
                        }
                    }
                    // Coil current is decoded a second time through the
                    // AC_Current_DC_Mode_TPT_AskMag channel decode.
                    decodedCoilCurrent = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue((int)MeasurementChannels.AC_Current_DC_Mode_TPT_AskMag, (int)(coilCurrent));
                    // Example: a decoded rectified voltage of 5.0 and current of 1.0 give PDC =
                    // 5.0.
                    PDC = (DecodedvoltValrectVoltage * DecodedvoltValrectCurrent);
                    Ploss = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue((int)MeasurementChannels.Rectified_Current_DC_Mode_TPT_Calib, (int)((decodedCoilCurrent * 1000)));
                    // Continuing the example: Ploss 0.3 and offsets 100 and 50 give PEST = 5.0 -
                    // 0.3 - 0.1 - 0.05 = 4.55.
                    PEST = PDC - Ploss - voltValrectVoltage_Coeff - voltValrectCurrent_Coeff;

                    // Row i is placed i milliseconds after the chunk's start time in seconds.
                    double TimeStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(rTDataChunk.TimeStamp) + (i * 0.001);

                    DMARMS2msInfo.Add(new DMA2RMSInfo
                    {
                        TimeStamp = TimeStamp,
                        stopTimeStamp = TimeStamp,
                        rectVoltage = rectVoltage,
                        voltValrectVoltage = voltValrectVoltageA,
                        DecodedvoltValrectVoltage = DecodedvoltValrectVoltage,
                        rectCurrent = rectCurrent,
                        voltValrectCurrent = voltValrectCurrentA,
                        DecodedvoltValrectCurrent = DecodedvoltValrectCurrent,
                        coilVoltage = coilVoltage,
                        voltValcoilVoltage = voltValcoilVoltageA,
                        DecodedvoltValcoilVoltage = decodedvoltValcoilVoltage,
                        coilCurrent = coilCurrent,
                        voltValcoilCurrent = voltValcoilCurrentA,
                        DecodedvoltValcoilCurrent = DecodedvoltValcoilCurrent,
                        PDC = PDC,
                        Ploss = Ploss,
                        PEST = PEST
                    });
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{MethodBase.GetCurrentMethod().Name}- {E}");
            }
        }
        #endregion
        /// <summary>
        /// Returns baseFileName_chunk_N.csv for the first N whose file is missing or below
        /// maxFileSizeMB. Example: _chunk_0 at 60 MB and _chunk_1 at 10 MB with a 50 MB limit give
        /// _chunk_1.
        /// </summary>
        private string GetNextFileName(string baseFileName, int maxFileSizeMB)
        {
            string filepath = baseFileName + "_chunk_0.csv";
            // Check if the file exists and its size
            while (File.Exists(filepath))
            {
                long fileSizeBytes = new System.IO.FileInfo(filepath).Length;
                // 50 MB is 52,428,800 bytes; the multiplication is done in int.
                long maxFileSizeBytes = maxFileSizeMB * 1024 * 1024; // Convert MB to bytes

                // If the file size is less than the max size, we can keep appending to it
                if (fileSizeBytes < maxFileSizeBytes)
                {
                    break;
                }
                else
                {
                    // File has reached its size limit, create a new file
                    // Extract the current index from the filename (naming convention is baseFileName_chunk_{index}.csv)
                    int currentIndex = 0;
                    // The index is parsed from the text between "_chunk_" and the next dot, then
                    // incremented to form the next name.
                    int startIndex = filepath.IndexOf("_chunk_");
                    if (startIndex != -1)
                    {
                        string indexString = filepath.Substring(startIndex + 7);
                        int endIndex = indexString.IndexOf(".");
                        if (endIndex != -1)
                        {
                            indexString = indexString.Substring(0, endIndex);
                            if (int.TryParse(indexString, out currentIndex))
                            {
                                currentIndex++;
                                filepath = $"{baseFileName}_chunk_{currentIndex}.csv";
                            }
                        }
                    }
                }
            }

            return filepath;
        }
        /// <summary>
        /// Returns (adcVal - Offset) / AvgGradient_MPP, or the bare difference when the gradient is
        /// 0. NaN or infinity becomes 0. Example: 2500 with offset 2000 and gradient 100 gives 5.0.
        /// </summary>
        private static double GetVoltageValue_MPP(ulong adcVal, double Offset, double AvgGradient_MPP)
        {
            double dAppVal;
            double dval = (adcVal - Offset);
            // A zero gradient would divide by zero, so the difference is returned unscaled.
            if (AvgGradient_MPP != 0)
            {
                dAppVal = (double)dval / AvgGradient_MPP;
            }
            else
                dAppVal = (double)dval;

            if (double.IsNaN(dAppVal) || double.IsInfinity(dAppVal))
                dAppVal = 0;
            return dAppVal;
        }
        /// <summary>
        /// Writes one line per sample index up to the longest of Data, RawData and DecodeData.
        /// Cells for shorter lists are blank. value and DecodedADCValue are only reassigned when
        /// Data has an element at that index, so rows past the end of Data repeat the last computed
        /// values.
        /// </summary>
        private static void WriteDataToCSV(RTDataChunk rTDataChunk, KeyValuePair<int, RTChannelData> channelData, StreamWriter writer)
        {
            try
            {
                Dictionary<MeasurementChannels, CalibrationData> dicCalibrationData = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo;
                double gradient_MPP = dicCalibrationData[(MeasurementChannels)channelData.Key].AvgGradient;
                double offset = dicCalibrationData[(MeasurementChannels)channelData.Key].ConstantOffset;

                long timeStamp = rTDataChunk.TimeStamp;
                long Rect_timeStampUpdate = rTDataChunk.TimeStamp + rTDataChunk.TicksPerSample;
                int maxSamplecount_Data = channelData.Value.Data.Count;
                int maxSamplecount_Raw = channelData.Value.RawData.Count;
                int maxSamplecount_Decode = channelData.Value.DecodeData.Count;
                // The longest of the three lists sets the row count.
                int maxSamplecount = new[] { maxSamplecount_Data, maxSamplecount_Raw, maxSamplecount_Decode }.Max();
                List<UInt16> Chandata = channelData.Value.Data;
                List<UInt64> ChanRawdata = channelData.Value.RawData;
                List<Double> Decodeddata = channelData.Value.DecodeData;
                string val_Data = "";
                string val_Raw = "";
                string val_Decoded = "";
                string DecodedADCValue = "";
                string value = "";

                for (int i = 0; i < maxSamplecount; i++)
                {
                    Rect_timeStampUpdate = timeStamp * i;
                    val_Data = Chandata != null && Chandata.Count > i ? Chandata[i].ToString() : "";
                    val_Raw = ChanRawdata != null && ChanRawdata.Count > i ? ChanRawdata[i].ToString() : "";
                    val_Decoded = Decodeddata != null && Decodeddata.Count > i ? Decodeddata[i].ToString() : "";

                    if (Chandata != null && Chandata.Count > i)
                    {
                        value = GetVoltageValue_MPP(Chandata[i], offset, gradient_MPP).ToString();
                        DecodedADCValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(channelData.Key, Chandata[i]).ToString();
                    }

                    writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6}", timeStamp, Rect_timeStampUpdate, val_Data, value, DecodedADCValue, val_Raw, val_Decoded));
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{MethodBase.GetCurrentMethod().Name}- {E}");
            }
        }
        /// <summary>
        /// Writes one line per lsRMS2msData value for a chunk, with the chunk start in seconds, the
        /// raw RMS value, its gradient-and-offset value and its Decode12BitADCValue result.
        /// </summary>
        private static void WriteDataToCSVRMS2ms(RTDataChunk rTDataChunk, KeyValuePair<int, RTChannelData> channelData, StreamWriter writer)
        {
            try
            {
                Dictionary<MeasurementChannels, CalibrationData> dicCalibrationData = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo;
                double gradient_MPP = dicCalibrationData[(MeasurementChannels)channelData.Key].AvgGradient;
                double offset = dicCalibrationData[(MeasurementChannels)channelData.Key].ConstantOffset;

                long timeStamp = rTDataChunk.TimeStamp;
                double Rect_timeStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(timeStamp);
                long Rect_timeStampUpdate = rTDataChunk.TimeStamp + rTDataChunk.TicksPerSample;
                int maxSamplecount_Data = channelData.Value.Data.Count;
                int maxSamplecount_Raw = channelData.Value.RawData.Count;
                int maxSamplecount_Decode = channelData.Value.DecodeData.Count;
                int maxSamplecount_RMS = channelData.Value.lsRMS2msData.Count;
                int maxSamplecount = new[] { maxSamplecount_Data, maxSamplecount_Raw, maxSamplecount_Decode, maxSamplecount_RMS }.Max();
                List<UInt32> RMSData = channelData.Value.lsRMS2msData;
                string val_Data = "";
                string val_Raw = "";
                string val_Decoded = "";
                for (int i = 0; i < maxSamplecount; i++)
                {
                    Rect_timeStampUpdate = timeStamp * i;
                    // The row count is the largest of four lists, but val_Raw and val_Decoded
                    // index RMSData directly, so a longer list elsewhere makes RMSData[i] throw
                    // and the catch ends the file.
                    val_Data = RMSData != null && RMSData.Count > i ? RMSData[i].ToString() : "";
                    val_Raw = GetVoltageValue_MPP(RMSData[i], offset, gradient_MPP).ToString();
                    val_Decoded = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(channelData.Key, (int)RMSData[i]).ToString();

                    writer.WriteLine(string.Format("{0},{1},{2},{3},{4}", Rect_timeStamp, Rect_timeStampUpdate, val_Data, val_Raw, val_Decoded));
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{MethodBase.GetCurrentMethod().Name}- {E}");
            }
        }
        /// <summary>
        /// Decodes one Gen2 coil block from the front of tempBuffer: sync run, 7-byte timestamp,
        /// 1-byte channel id, then up to 256 sample bytes. Ids 0 and 1 become Coil_Voltage and
        /// Coil_Current. When the open chunk already holds that channel, the chunk is stored and a
        /// new one starts at this block's timestamp, so a chunk collects consecutive blocks of
        /// different channels. Consumed bytes are removed from tempBuffer.
        /// </summary>
        private void DecodeCoilChunks(ref int startIndex, List<byte> tempBuffer, int iDmaCnt, int iChannelReadInd, AdcRawData adcRawData)
        {
            int iCheckPatternCount = 0;
            int iChannelVoltageId = 4;
            int iChannelCurrentId = 7;      //iCurrent
            int iSamplesInByte = 256;   //iPointsInChunk
            // Sync search restarts from startIndex, which the caller resets to 0 after each
            // consumed block.
            startIndex = GetPatternIndex(tempBuffer, startIndex, out iCheckPatternCount);

            // Bytes in front of the sync run are logged as invalid, except on the first block of a
            // read.
            if (iChannelReadInd != 0 && startIndex > 0)
            {
                List<byte> invalidBytes = tempBuffer.GetRange(0, startIndex);
                string value = FWAppObj.FWHost.ConvertBytesToString(invalidBytes, -1)?.Result;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + $" DMA COIL read {iDMACntRead}: Read {iChannelReadInd} having invalid bytes.{value}");
            }


            // Validate the pattern count to be equal to Pattern Length (4)
            if (iCheckPatternCount == iChannelVoltageId && startIndex >= 0)
            {
                // Reads the 7 timestamp bytes after the 4-byte sync. An empty list means fewer
                // than startIndex + 9 bytes remain.
                List<byte> lsTimeStamptoBytes = GetTimeStampBytes(tempBuffer, startIndex + iCheckPatternCount, 7, out startIndex);

                if (lsTimeStamptoBytes != null && lsTimeStamptoBytes.Count > 0)
                {
                    long iTimestamp = ConvertC2Gen2BytesToTimeStamp(lsTimeStamptoBytes);

                    // A missing or zero-timestamp open chunk is replaced so the first block of a
                    // run sets its timestamp.
                    if (m_CurrentADCChunk_AC == null)
                    {
                        // Coil Gen2 chunks use 10 × (Subsample_Coil + 1) = 1010 ticks per sample.
                        // The valid count is (iDmaCnt - 24) / 2, e.g. 536 bytes give 256.
                        m_CurrentADCChunk_AC = new RTDataChunk(iTimestamp, 10 * (Subsample_Coil + 1), (iDmaCnt - 24) / 2); //int StartTick, int TicksPerSample, int validSampleCount
                    }
                    else if (m_CurrentADCChunk_AC.TimeStamp == 0)
                    {
                        m_CurrentADCChunk_AC = new RTDataChunk(iTimestamp, 10 * (Subsample_Coil + 1), (iDmaCnt - 24) / 2);
                    }

                    // The single byte after the timestamp is the channel id, and startIndex moves
                    // past it.
                    int iChannelNo = GetChannelID(tempBuffer, startIndex, 1, out startIndex);
                    if (iChannelNo < 0 || iChannelNo > 3)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString()
                            + $" DMA read {iDMACntRead}: Read {iChannelReadInd} Timestamp is invalid");
                    }
                    else
                    {
                        // Ids 2 and 3 pass the range check but map to -1, so their bytes are
                        // consumed while the sample loop stores nothing.
                        iChannelNo = Convert_C3Gen2_LSADC_Channel_To_LSADC_Channel(iChannelNo, MeasurementChannels.Coil_Voltage);
                        // A repeated channel means this block starts a new time slice, so the open
                        // chunk is finished first.
                        if (m_CurrentADCChunk_AC != null && m_CurrentADCChunk_AC.ChannelInfo.ContainsKey(iChannelNo))
                        {
                            WriteDMADataToFile("ADCChunk_AC", m_CurrentADCChunk_AC);
                            m_AdcDataStore_coil.Add(m_CurrentADCChunk_AC);
                            m_CurrentADCChunk_AC = new RTDataChunk(iTimestamp, 10 * (Subsample_Coil + 1), (iDmaCnt - 24) / 2);
                        }

                        // Normally takes 256 bytes; IsPatternFoundInBetweenSamples can end the
                        // block early at a sync run found inside them.
                        List<byte> rawDataInByte = GetSamplesForChunk(tempBuffer, startIndex, iSamplesInByte, adcRawData, out startIndex);

                        if (rawDataInByte != null && rawDataInByte.Count > 0)
                        {
                            for (int i = 0; i < rawDataInByte.Count; i += 2)
                            {
                                UInt16 sampleValue = 0;
                                if (iChannelNo != -1)
                                {
                                    if (rawDataInByte.Count > (i + 1))
                                    {
                                        // Little-endian 16-bit sample, e.g. 0x34, 0x12 gives
                                        // 0x1234.
                                        sampleValue = (UInt16)(((rawDataInByte[i + 1] & 0xff) << 8) | rawDataInByte[i]);
                                    }
                                    else
                                    {
                                        // An odd trailing byte is stored alone as a sample's low
                                        // byte.
                                        sampleValue = rawDataInByte[i];
                                    }

                                    if (m_CurrentADCChunk_AC.ChannelInfo.ContainsKey(iChannelNo))
                                        m_CurrentADCChunk_AC.ChannelInfo[iChannelNo].AddPoint(sampleValue);
                                    else
                                        m_CurrentADCChunk_AC.AddChannel(iChannelNo, sampleValue, SAMPLE_PER_MILLISECOND);
                                }
                            }
                            // Drops the whole decoded block, header included, so the next block
                            // starts at index 0.
                            tempBuffer.RemoveRange(0, startIndex);
                            startIndex = 0;
                        }
                        // Incomplete chunk found at the end of buffer
                        else
                        {
                            // Not enough bytes for the samples: the whole remainder goes to the
                            // coil carry-over buffer and tempBuffer is emptied, which ends the
                            // caller's loop.
                            if (tempBuffer.Count > 0)
                            {
                                gen2CoilRawDataBuffer.AddRange(tempBuffer);
                                tempBuffer.Clear();
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_SWSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} remaining bytes is zero");

                            }
                        }
                    }
                }
                // Pattern present, Timestamp missing - > Invalid case
                else
                {
                    // A sync run with no readable timestamp drops the rest of tempBuffer.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} pattern not found");
                    tempBuffer.Clear();
                }
            }
        }
        /// <summary>
        /// Rectified twin of DecodeCoilChunks. Channel ids 0, 1 and 2 are accepted. Id 2 also seeds
        /// the RMS chunk's timestamp. Ids 0 and 1 become Rectified_Voltage and Rectified_Current,
        /// and 2 becomes Rectified_Voltage_Half_BW. Storing a chunk also queues its timestamp for
        /// temperature decoding. No sync run at the front drops the rest of tempBuffer.
        /// </summary>
        private void DecodeRectChunks(ref int startIndex, List<byte> tempBuffer, int iDmaCnt, int iChannelReadInd, AdcRawData adcRawData)
        {
            int iCheckPatternCount = 0;
            int iChannelVoltageId = 4;
            int iChannelCurrentId = 7;      //iCurrent
            int iSamplesInByte = 256;   //iPointsInChunk
            int iChannelADC2msRMS = 2;
            // Re-finds the sync run from startIndex; bytes skipped before it are logged except on
            // the first block.
            startIndex = GetPatternIndex(tempBuffer, startIndex, out iCheckPatternCount);
            if (iChannelReadInd != 0 && startIndex > 0)
            {
                List<byte> invalidBytes = tempBuffer.GetRange(0, startIndex);
                string value = FWAppObj.FWHost.ConvertBytesToString(invalidBytes, -1)?.Result;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + $" DMA RECT read {iDMACntRead}: Read {iChannelReadInd} having invalid bytes.{value}");
            }

            // Validate the pattern count to be equal to Pattern Length (4)
            if (iCheckPatternCount == iChannelVoltageId && startIndex >= 0)
            {
                List<byte> lsTimeStamptoBytes = GetTimeStampBytes(tempBuffer, startIndex + iCheckPatternCount, 7, out startIndex);

                if (lsTimeStamptoBytes != null && lsTimeStamptoBytes.Count > 0)
                {
                    long iTimestamp = ConvertC2Gen2BytesToTimeStamp(lsTimeStamptoBytes);

                    if (m_CurrentADCChunk_DC == null)
                    {
                        m_CurrentADCChunk_DC = new RTDataChunk(iTimestamp, 100 * (Subsample_Rect + 1), (iDmaCnt - 24) / 2);
                    }
                    else if (m_CurrentADCChunk_DC.TimeStamp == 0)
                    {
                        m_CurrentADCChunk_DC = new RTDataChunk(iTimestamp, 100 * (Subsample_Rect + 1), (iDmaCnt - 24) / 2);
                    }

                    int iChannelNo = GetChannelID(tempBuffer, startIndex, 1, out startIndex);
                    // Id 2 blocks stamp a missing or zero-timestamp RMS chunk from this block's
                    // timestamp.
                    if (iChannelNo == iChannelADC2msRMS)
                    {
                        if (m_CurrentADCChunk_RMS2ms == null)
                        {
                            m_CurrentADCChunk_RMS2ms = new RTDataChunk(true, iTimestamp, 100 * (Subsample_Rect + 1), (iDmaCnt - 24) / 2);
                        }
                        else if (m_CurrentADCChunk_RMS2ms.TimeStamp == 0)
                        {
                            m_CurrentADCChunk_RMS2ms = new RTDataChunk(true, iTimestamp, 100 * (Subsample_Rect + 1), (iDmaCnt - 24) / 2);
                        }
                    }

                    // Ids above 2 are logged with their timestamp bytes and no bytes are consumed.
                    if (iChannelNo < 0 || iChannelNo > iChannelADC2msRMS)
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < lsTimeStamptoBytes.Count; i++)
                        {
                            sb.Append("0x" + lsTimeStamptoBytes[i] + ", ");
                        }

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, $"DMA 2 -> DMA Channel ID Issue - ChannelID {iChannelNo}, Timestamp : {sb}");
                    }
                    else
                    {
                        // The mapped channel is what rawDataToRTDataChunks receives, and it checks
                        // it against 55 for the RMS layout.
                        iChannelNo = Convert_C3Gen2_LSADC_Channel_To_LSADC_Channel(iChannelNo, MeasurementChannels.Rectified_Voltage);
                        if (m_CurrentADCChunk_DC != null && m_CurrentADCChunk_DC.ChannelInfo.ContainsKey(iChannelNo))
                        {
                            WriteDMADataToFile("ADCChunk_DC", m_CurrentADCChunk_DC);
                            m_AdcDataStore_Rect.Add(m_CurrentADCChunk_DC);
                            // A stored rect chunk queues its timestamp and first-channel sample
                            // count for the temperature stage, as in the C3_TPR path.
                            if (TemperatureDataEnabled && TemperatureStreamEnable)
                                TemperatureTimestampqueue.Enqueue(new TempAddChunk(m_CurrentADCChunk_DC.TimeStamp, m_CurrentADCChunk_DC.ChannelInfo.First().Value.Data.Count));
                            // Rect Gen2 chunks use 100 × (Subsample_Rect + 1) = 10100 ticks per
                            // sample.
                            m_CurrentADCChunk_DC = new RTDataChunk(iTimestamp, 100 * (Subsample_Rect + 1), (iDmaCnt - 24) / 2);
                        }

                        List<byte> rawDataInByte = GetSamplesForChunk(tempBuffer, startIndex, iSamplesInByte, adcRawData, out startIndex);

                        if (rawDataInByte != null && rawDataInByte.Count > 0)
                        {
                            // Either appends 16-bit samples to the open DC chunk or, for channel
                            // value 55, reads 24-bit RMS records.
                            rawDataToRTDataChunks(iChannelNo, rawDataInByte);
                            // While the flag is set, compensation runs over the open DC chunk
                            // after every block added to it.
                            if (enable_Vrect_comp_OCP_Test)
                                Compensate_Vrect_OCPtest();
                            tempBuffer.RemoveRange(0, startIndex);
                            startIndex = 0;
                        }
                        // Incomplete chunk found at the end of buffer
                        else
                        {
                            if (tempBuffer.Count > 0)
                            {
                                gen2RawDataBuffer.AddRange(tempBuffer);
                                tempBuffer.Clear();
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_SWSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} remaining bytes is zero");

                            }
                        }
                    }
                }
                // Pattern present, Timestamp missing - > Invalid case
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString()
                        + $" DMA read {iDMACntRead}: Read {iChannelReadInd} Timestamp is invalid");
                }
            }
            else
            {
                // No sync run at startIndex: the rest of tempBuffer is discarded, which ends the
                // caller's loop.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + $"DMA read {iDMACntRead}: Read {iChannelReadInd} pattern not found");
                tempBuffer.Clear();
            }
        }

        /// <summary>
        /// Stores one block's bytes. Channel value 55 is read as 16-byte records of four 24-bit
        /// values for rectified voltage, rectified current, coil voltage and coil current in that
        /// order. Any other channel gets 16-bit little-endian samples in the open DC chunk. When at
        /// least one record was read, the RMS chunk is stored and replaced with a zero-timestamp
        /// one.
        /// </summary>
        private void rawDataToRTDataChunks(int iChId, List<byte> rawDataInByte)
        {
            try
            {
                bool chunkcomplete = false;
                for (int i = 0; i < rawDataInByte.Count; i += 2)
                {
                    UInt16 sampleValue = 0;
                    if (iChId != -1)
                    {
                        // 55 selects the RMS record layout; everything else is treated as plain
                        // samples.
                        if (iChId == 55)
                        {
                            // The check is on the block's total length, not the bytes left after
                            // i.
                            if (rawDataInByte.Count >= 16)
                            {
                                RMS2msChunk(rawDataInByte, MeasurementChannels.Rectified_Voltage, ref i);
                                RMS2msChunk(rawDataInByte, MeasurementChannels.Rectified_Current, ref i);
                                RMS2msChunk(rawDataInByte, MeasurementChannels.Coil_Voltage, ref i);
                                RMS2msChunk(rawDataInByte, MeasurementChannels.Coil_Current, ref i);
                                chunkcomplete = true;
                                // The four RMS2msChunk calls advanced i by 16, and the loop adds
                                // 2, so -2 places i on the next 16-byte record. A 256-byte block
                                // holds 16 records.
                                i -= 2;
                            }
                        }
                        else
                        {
                            if (rawDataInByte.Count > (i + 1))
                            {
                                sampleValue = (UInt16)(((rawDataInByte[i + 1] & 0xff) << 8) | rawDataInByte[i]);
                            }
                            else
                            {
                                // An odd last byte becomes a sample holding only that low byte.
                                sampleValue = rawDataInByte[i];
                            }

                            if (m_CurrentADCChunk_DC.ChannelInfo.ContainsKey(iChId))
                                m_CurrentADCChunk_DC.ChannelInfo[iChId].AddPoint(sampleValue);
                            else
                                m_CurrentADCChunk_DC.AddChannel(iChId, sampleValue, SAMPLE_PER_MILLISECOND);
                        }
                    }
                }
                // Only blocks that produced RMS records close the RMS chunk.
                if (chunkcomplete)
                {

                    m_AdcDataStoreRMSdata.Add(m_CurrentADCChunk_RMS2ms);

                    // TimeStamp 0 makes DecodeRectChunks stamp this chunk from the next id-2
                    // block.
                    m_CurrentADCChunk_RMS2ms = new RTDataChunk(true, 0, 4000, 0);
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + E);
            }
        }
        /// <summary>
        /// Reads one 24-bit little-endian value at i, skips the fourth byte of the slot and
        /// advances i by 4. Example: 0x10, 0x27, 0x00 gives 0x002710 = 10000. It indexes
        /// ChannelInfo directly, so it works only on a chunk that already has the four channel
        /// entries.
        /// </summary>
        private void RMS2msChunk(List<byte> rawDataInByte, MeasurementChannels measurementChannels, ref int i)
        {
            UInt32 sampleValue = (UInt32)((rawDataInByte[i + 2] & 0xff) << 16 | (rawDataInByte[i + 1] & 0xff) << 8 | rawDataInByte[i]);
            m_CurrentADCChunk_RMS2ms.ChannelInfo[(int)measurementChannels].AddPoint(sampleValue);
            i = i + 4;
        }

        /// <summary>
        /// Adds a loss correction to every rectified-voltage sample of the open DC chunk. Each
        /// Irect sample is decoded, turned into a loss of RPCB / 1000 × 1.15 × current × 1000, and
        /// converted back to counts by the first memory bank that has key 0. The result is added to
        /// the Vrect sample in place. Exceptions are logged.
        /// </summary>
        public void Compensate_Vrect_OCPtest()
        {
            try
            {
                int iRPCB = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.RPCB);
                double V_ptov = 1.15;
                int id = 0;
                // Runs only when the chunk holds exactly two channels, and both are the rectified
                // pair.
                if (m_CurrentADCChunk_DC.ChannelInfo.Count == 2)
                {
                    if (m_CurrentADCChunk_DC.ChannelInfo.Keys.Contains((int)MeasurementChannels.Rectified_Voltage) && m_CurrentADCChunk_DC.ChannelInfo.Keys.Contains((int)MeasurementChannels.Rectified_Current))
                    {
                        m_CurrentADCChunk_DC.ChannelInfo.TryGetValue((int)MeasurementChannels.Rectified_Voltage, out RTChannelData siVrect);
                        m_CurrentADCChunk_DC.ChannelInfo.TryGetValue((int)MeasurementChannels.Rectified_Current, out RTChannelData siIrect);
                        // The first memory-bank dictionary that contains key 0 does the
                        // value-to-count conversion.
                        var objVsb = m_MemBank_MPP.Find(x => x.ContainsKey(0));
                        if (siVrect != null && siIrect != null)
                        {
                            // Pairs samples by index up to the shorter list.
                            int icount = Math.Min(siVrect.Data.Count, siIrect.Data.Count);

                            for (int i = 0; i < icount; i++)
                            {
                                double iAdc2 = Decode12BitADCValue(3, siIrect.Data[i]);
                                // Example: RPCB 50 and a decoded current of 2.0 give 0.05 × 1.15 ×
                                // 2.0 × 1000 = 115, passed on truncated to int.
                                var Efficinecy_Loss2 = (((iRPCB / 1000.0) * V_ptov) * iAdc2) * 1000.0;
                                var ocpComp2 = objVsb[0].Decode_ADC_ValueToCount(siVrect.Data[i],
                                    (int)Efficinecy_Loss2);
                                // The sum is cast back to ushort and written into the stored
                                // sample list.
                                siVrect.Data[i] = (ushort)(ocpComp2 + siVrect.Data[i]);
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Compensate_Vrect_OCPtest=> " + E);
            }
        }
        /// <summary>
        /// Joins the first 7 bytes little-endian into a 56-bit tick count. Example: 00 E1 F5 05 00
        /// 00 00 is 0x05F5E100 = 100,000,000 ticks, 1 s. Fewer than 7 bytes gives 0.
        /// </summary>
        private long ConvertC2Gen2BytesToTimeStamp(List<byte> timeStampInByte)
        {
            long iTimestamp = 0;
            try
            {
                // Needs at least 7 bytes; extra bytes are ignored.
                if (timeStampInByte != null && timeStampInByte.Count > 6)
                {
                    iTimestamp = timeStampInByte[0];
                    iTimestamp |= ((timeStampInByte[1] & (long)0xff) << 8);
                    iTimestamp |= ((timeStampInByte[2] & (long)0xff) << 16);
                    iTimestamp |= ((timeStampInByte[3] & (long)0xff) << 24);
                    iTimestamp |= ((timeStampInByte[4] & (long)0xff) << 32);
                    iTimestamp |= ((timeStampInByte[5] & (long)0xff) << 40);
                    iTimestamp |= ((timeStampInByte[6] & (long)0xff) << 48);
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream.ToString() + E);
            }
            return iTimestamp;
        }
        /// <summary>
        /// Copies noOfBytes bytes from startIndex and moves endIndex past them. Null or empty input
        /// returns null. Too few bytes returns an empty list and leaves endIndex at startIndex.
        /// </summary>
        private List<byte> GetTimeStampBytes(List<byte> rawData, int startIndex, int noOfBytes, out int endIndex)
        {
            List<byte> timeStampInByte = null;
            endIndex = startIndex;
            try
            {
                if (!Null_Empty_Check_For_RawData(rawData))
                {
                    timeStampInByte = new List<byte>();
                    // Needs startIndex + noOfBytes + 2 bytes in total, so at least one more byte
                    // (the channel id) follows the timestamp.
                    if ((rawData.Count - 1) > (startIndex + noOfBytes))
                    {
                        endIndex = startIndex + noOfBytes;
                        timeStampInByte = rawData.GetRange(startIndex, noOfBytes);
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream.ToString() + E);
            }

            return timeStampInByte;
        }
        /// <summary>
        /// Reads noOfBytes bytes and keeps the last one as the id, moving endIndex past them.
        /// Returns -1 when the buffer is null, empty or too short.
        /// </summary>
        private int GetChannelID(List<byte> rawData, int startIndex, int noOfBytes, out int endIndex)
        {
            int iChannelID = -1;
            endIndex = startIndex;
            try
            {
                if (!Null_Empty_Check_For_RawData(rawData))
                {
                    // Same margin as GetTimeStampBytes: at least one byte must follow the id.
                    if ((rawData.Count - 1) > (startIndex + noOfBytes))
                    {
                        for (int iInd = startIndex; iInd < (startIndex + noOfBytes); iInd++)
                        {
                            iChannelID = rawData[iInd];
                            endIndex = iInd;
                        }
                        endIndex = endIndex + 1;
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream.ToString() + E);
            }
            return iChannelID;
        }
        /// <summary>
        /// Maps a Gen2 block id to a channel value. On the coil side 0 and 1 are voltage and
        /// current; on the rect side 0, 1 and 2 are voltage, current and half-bandwidth voltage.
        /// Every other combination gives -1.
        /// </summary>
        public int Convert_C3Gen2_LSADC_Channel_To_LSADC_Channel(int c2Gen2LSADCChannelId, MeasurementChannels channels)
        {
            int iLSADC_ChannelId = -1;
            try
            {
                if (channels == MeasurementChannels.Coil_Voltage || channels == MeasurementChannels.Coil_Current)
                {
                    if (c2Gen2LSADCChannelId == 0)
                        iLSADC_ChannelId = (int)MeasurementChannels.Coil_Voltage;
                    else if (c2Gen2LSADCChannelId == 1)
                        iLSADC_ChannelId = (int)MeasurementChannels.Coil_Current;
                }
                else if (channels == MeasurementChannels.Rectified_Voltage || channels == MeasurementChannels.Rectified_Current)
                {
                    if (c2Gen2LSADCChannelId == 0)
                        iLSADC_ChannelId = (int)MeasurementChannels.Rectified_Voltage;
                    else if (c2Gen2LSADCChannelId == 1)
                        iLSADC_ChannelId = (int)MeasurementChannels.Rectified_Current;
                    else if (c2Gen2LSADCChannelId == 2)
                        iLSADC_ChannelId = (int)MeasurementChannels.Rectified_Voltage_Half_BW;
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream.ToString() + E);
            }

            return iLSADC_ChannelId;
        }
        /// <summary>
        /// Returns the sample bytes of one block and sets endIndex just past them. That is 256
        /// bytes normally, or fewer when a sync run interrupts them. Null or empty input gives
        /// null. An empty list, meaning the block is incomplete, comes back when fewer than one
        /// byte would follow the block's end.
        /// </summary>
        private List<byte> GetSamplesForChunk(List<byte> rawData, int startIndex, int iNSamplesInByte, AdcRawData adcRawData, out int endIndex)
        {
            List<byte> samplesInByte = null;
            endIndex = startIndex;
            try
            {
                if (!Null_Empty_Check_For_RawData(rawData))
                {
                    samplesInByte = new List<byte>();
                    int iPatternFoundIndex = 0;
                    // Valid case - the end of the chunk is the beginning of new pattern sequence
                    if (!IsPatternFoundInBetweenSamples(rawData, startIndex, adcRawData, ref iPatternFoundIndex))
                    {
                        // Normal case: the block ends 256 bytes later, where the next sync run is
                        // expected.
                        iPatternFoundIndex = startIndex + iNSamplesInByte;
                    }
                    // At least one byte must follow the block, so a block ending exactly at the
                    // buffer end waits for more data.
                    if ((rawData.Count - 1) > iPatternFoundIndex)
                    {
                        endIndex = iPatternFoundIndex;
                        samplesInByte = rawData.GetRange(startIndex, iPatternFoundIndex - startIndex);
                    }
                }
            }
            catch (Exception)
            {

            }
            return samplesInByte;
        }
        /// <summary>
        /// Called when the next sync run is not exactly 256 bytes ahead. It scans up to 516 bytes
        /// from startIndex (two blocks plus a sync run) for four 0xFF bytes followed by a non-0xFF
        /// byte. If found, it logs the previous and present DMA buffers once each and reports where
        /// the sync run begins.
        /// </summary>
        private bool IsPatternFoundInBetweenSamples(List<byte> rawData, int startIndex, AdcRawData adcRawData, ref int validDataEndIndex)
        {
            bool isFound = false;
            try
            {
                int iCurrentPatternFoundIndex = 0;
                int iCurrentPatternCnt = 0;
                int iSamplesInByte = 256;   //iPointsInChunk
                int iValidPatternCntLen = 4;
                int startIndexNextPattern = 0;
                int endIndexNextPattern = 0;
                // If four 0xFF bytes sit exactly 256 bytes ahead, the block is complete and this
                // method reports nothing found.
                if (IsSampleCountIsValid(rawData, startIndex))
                {
                    startIndexNextPattern = startIndex + iSamplesInByte;
                    endIndexNextPattern = startIndexNextPattern + iValidPatternCntLen;
                }
                else
                {
                    startIndexNextPattern = startIndex;
                    // 256 + 256 + 4 = 516 bytes are scanned, clamped to the buffer length.
                    endIndexNextPattern = startIndexNextPattern + iSamplesInByte + iSamplesInByte + iValidPatternCntLen; // 256 * 2(max) (start & end) + 4(min valid pattern Length)
                    if ((rawData.Count - 1) > startIndexNextPattern)
                    {
                        if (rawData.Count - 1 < endIndexNextPattern)
                        {
                            endIndexNextPattern = rawData.Count;
                        }
                        // The scan starts at the sample data itself, so four 0xFF sample bytes
                        // followed by another byte count as a sync run.
                        for (int i = startIndexNextPattern; i < endIndexNextPattern; i++)
                        {
                            if (rawData[i] == 0xFF)
                            {
                                iCurrentPatternCnt++;
                            }
                            else
                            {
                                // Only a run of exactly four 0xFF bytes counts here; a fifth 0xFF
                                // pushes the count past 4 and the next non-0xFF byte resets it.
                                if (iCurrentPatternCnt == iValidPatternCntLen)
                                {
                                    iCurrentPatternFoundIndex = i - iCurrentPatternCnt;
                                    break;
                                }
                                else
                                    iCurrentPatternCnt = 0;
                            }
                        }
                        // A run found at index 0 or ending at the scan end is not reported.
                        if (iCurrentPatternFoundIndex > 0 && iCurrentPatternCnt == iValidPatternCntLen)
                        {
                            if (!isPrevBufferPrinted)
                            {
                                string date = FWAppObj.FWHost.GetCurrentDateAndTime();
                                var value = FWAppObj.FWHost.ConvertBytesToString(prevBuffer, 500)?.Result;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + $"{date}: DMA read {iDMACntRead}: PrevBuffer.{value}");
                                isPrevBufferPrinted = true;
                            }

                            if (!isPresBufferPrinted)
                            {
                                string date = FWAppObj.FWHost.GetCurrentDateAndTime();
                                var value = FWAppObj.FWHost.ConvertBytesToString(adcRawData.RawByteArray.ToList(), 500)?.Result;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream.ToString() + $"{date}: DMA read {iDMACntRead}: PresBuffer.{value}");
                                isPresBufferPrinted = true;
                            }

                            // The block will end where this sync run begins.
                            validDataEndIndex = iCurrentPatternFoundIndex;
                            isFound = true;
                        }
                    }
                }

            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream.ToString() + E);
            }
            return isFound;
        }
        /// <summary>
        /// True only when the four bytes at startIndex + 256 are all 0xFF, i.e. the next sync run
        /// sits exactly where a full block should end. The buffer must extend past startIndex +
        /// 256; a clamped window of fewer than four bytes never reaches the count.
        /// </summary>
        private bool IsSampleCountIsValid(List<byte> rawData, int startIndex)
        {
            bool isValid = false;
            try
            {
                int iSamplesInByte = 256;     //iPointsInChunk
                int iValidPatternCnt = 4;
                int iCheckPatternCount = 0;
                int startIndexNextPattern = startIndex + iSamplesInByte;
                int endIndexNextPattern = startIndexNextPattern + iValidPatternCnt;
                // Example: startIndex 12 needs more than 269 bytes and checks bytes 268 to 271.
                if ((rawData.Count - 1) > startIndexNextPattern)
                {
                    if (rawData.Count - 1 < endIndexNextPattern)
                    {
                        endIndexNextPattern = rawData.Count;
                    }
                    for (int i = startIndexNextPattern; i < endIndexNextPattern; i++)
                    {
                        if (rawData[i] == 0xFF)
                        {
                            iCheckPatternCount++;
                            if (iCheckPatternCount == iValidPatternCnt)
                            {
                                isValid = true;
                                break;
                            }
                        }
                        else
                        {
                            iCheckPatternCount = 0;
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + E);
            }
            return isValid;
        }
        #endregion

        /// <summary>
        /// Logs C3_TPR header anomalies: a write index of 0, a zero word at the reported end of
        /// data, a length outside the buffer, and a non-zero overflow count. Byte layout: 0–1
        /// length, 2 write index, 3 overflow count.
        /// </summary>
        private void ValidateHeader(Byte[] readBytes)
        {
            int dataBufferLength = readBytes[0];
            dataBufferLength |= readBytes[1] << 8;

            // Byte 2 is the write index and byte 3 the overflow count.
            int writeIndex = readBytes[2];
            int overFlowOccurence = readBytes[3];

            if (writeIndex == 0)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA index set to zero in dma read number {0}", m_DMAReadCount));
            }

            // The length is compared against the whole array, header included.
            if (dataBufferLength > 0 && dataBufferLength < readBytes.Length)
            {
                // Reads the word ending at byte dataBufferLength: its high byte there and low byte
                // one before. An all-zero word is reported as missing data.
                int channelNumber = readBytes[dataBufferLength] >> 4;
                int sampleValue = (readBytes[dataBufferLength] & 0x0f) << 8 | readBytes[dataBufferLength - 1];
                if (channelNumber == 0 && sampleValue == 0)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Header Issue :: No Data present at the end of the chunk in DMA Read number {0} \n Raw Bytes : {1}", m_DMAReadCount, string.Join(",", readBytes)));
                }
            }
            else if (dataBufferLength != 0)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Header Issue :: Invalid DMA read size, Valid byte count in header {0}, Number of bytes received {1} \n Raw Bytes : {2}", m_DMAReadCount, readBytes.Length, string.Join(",", readBytes)));
            }

            if (overFlowOccurence > 0)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Header Issue ::DMA Overflow indicated in DMA read count {0}, Overflow count {1}", m_DmaReadCount, overFlowOccurence));
            }
        }

        /// <summary>
        /// The first valid gap between chunks becomes the expected gap. Later chunks are compared
        /// against it and against the configured channel set, so m_DictBrivatraWmfSignalData must be
        /// set before this runs.
        /// </summary>
        private void ValidateChunkDataAndTimeStampInterval(RTDataChunk currentChunk, RTDataChunk previousChunk)
        {
            long ticksper1000Sample = GetTicksperSample(currentChunk.ChannelInfo.First().Key);
            if (m_ExpectedTimeStampDiffrence == 0)
            {
                if (currentChunk.TimeStamp > previousChunk.TimeStamp)
                    m_ExpectedTimeStampDiffrence = currentChunk.TimeStamp - previousChunk.TimeStamp;
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Current time stamp - {0}, less than previous time stamp {1}.", currentChunk.TimeStamp, previousChunk.TimeStamp));
            }

            else
            {
                long timeBetweenChunks = currentChunk.TimeStamp - previousChunk.TimeStamp;
                if (m_ExpectedTimeStampDiffrence != timeBetweenChunks)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Diffrence between current and previous timestamp [{0}] deviating from expected value [{1}] in DMA read count {2}.", timeBetweenChunks, m_ExpectedTimeStampDiffrence, m_DMAReadCount));
                }
                // Expected samples equal the chunk gap divided by ticks per sample. Example: a gap
                // of 2,424,000 ticks at 2424 per sample expects 1000.
                int expectedNumberOfSamples = (int)(timeBetweenChunks / ticksper1000Sample);

                foreach (int key in currentChunk.ChannelInfo.Keys)
                {
                    int numOfSamples = currentChunk.ChannelInfo[key].Data.Count;
                    // Only an excess of more than 5 is logged: 1006 samples is reported, while
                    // 1005 and 900 are not.
                    if ((numOfSamples - expectedNumberOfSamples) > 5)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Invalid number of samples {0} detected for channel {1} in chunk with timestamp {2}, Expected sample count to be {3}", numOfSamples, key, currentChunk.TimeStamp, expectedNumberOfSamples));
                    }

                    // Channels present in the chunk but absent from the configured set are
                    // reported.
                    if (!m_DictBrivatraWmfSignalData.Keys.Contains(key))
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Invalid channel number {0} detected in DMA read data, Contains  {1} samples", key, numOfSamples));
                    }
                }

                // Configured channels that are missing from the chunk are also reported.
                foreach (int key in m_DictBrivatraWmfSignalData.Keys)
                {
                    if (!currentChunk.ChannelInfo.Keys.Contains(key))
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Configrued channel number {0}, not detected in chunk with timestamp {1}", key, currentChunk.TimeStamp));
                    }
                }
            }
        }
        #region->Calculations
        /// <summary>
        /// Returns decoded samples from whole chunks whose start lies strictly between startTime
        /// and startTime + interval. A chunk that begins at or before the start is skipped
        /// entirely. A zero start means the first chunk and a zero interval runs to the last
        /// chunk's start. Unmapped channels get an empty list.
        /// </summary>
        public List<double> GetSamples(long channel, double startTime, double timeIntervalInSeconds)
        {
            int channelNumber = (int)channel;
            var dataChunks = GetDataChunkbyChannel(channelNumber);
            List<double> samples = new List<double>();
            long chunkStartTicks = GetTicksForTime(startTime);
            long chunkIntervalTicks = GetTicksForTime(timeIntervalInSeconds);
            // A start under 10 ns truncates to tick 0 and is treated as "from the first chunk".
            if (chunkStartTicks == 0)
            {
                if (dataChunks.Count > 0)
                    chunkStartTicks = dataChunks.First().TimeStamp;
            }
            // With a zero start and zero interval, the stop is the last chunk's start, and that
            // chunk is excluded by the strict comparison.
            if (chunkIntervalTicks == 0)
            {
                if (dataChunks.Count > 0)
                    chunkIntervalTicks = dataChunks.Last().TimeStamp - chunkStartTicks;
            }
            long chunkStopTicks = chunkStartTicks + chunkIntervalTicks;
            foreach (RTDataChunk dataChunk in dataChunks)
            {
                if (dataChunk.ChannelInfo.ContainsKey(channelNumber))
                {
                    // Chunks are taken whole; samples inside a chunk are not trimmed to the
                    // window.
                    if (dataChunk.TimeStamp > chunkStartTicks && dataChunk.TimeStamp < chunkStopTicks)
                        samples.AddRange(Decode12BitADCValue(channelNumber, dataChunk.ChannelInfo[channelNumber].Data));
                }
                // The store is in tick order, so the loop stops at the first chunk past the stop.
                if (dataChunk.TimeStamp > chunkStopTicks)
                    break;
            }

            return samples;
        }
        /// <summary>
        /// Searches for a crossing from startTime with the given edge. If none is found (tick 0),
        /// it retries with the opposite edge and a threshold reduced by threshold × lowerLimitPerc.
        /// lowerLimitPerc is a whole-number multiplier, so 1 brings the threshold to 0 and the
        /// default 0 keeps it. Not found gives 0 s.
        /// </summary>
        public double GetCrossOverTime(int channelNumber, double startTime, double thresholdValue, int lowerLimitPerc = 0, bool isRaisingEdge = true)
        {
            long crossOverClock = 0;

            crossOverClock = GetClockTickForValue(channelNumber, startTime, 0, thresholdValue, isRaisingEdge);
            if (crossOverClock == 0)
            {
                // Example: threshold 5 and lowerLimitPerc 0 retry at 5 in the opposite direction.
                crossOverClock = GetClockTickForValue(channelNumber, startTime, 0, thresholdValue - (thresholdValue * lowerLimitPerc), !isRaisingEdge);
            }
            return GetTimeForTicks(crossOverClock);
        }
        /// <summary>
        /// Converts seconds to ticks and delegates. 1 ms becomes 100,000 ticks.
        /// </summary>
        public double GetValueAtTime(int channelNumber, double timeInSeconds)
        {
            long clockTick = GetTicksForTime(timeInSeconds);
            return GetValueAtTime(channelNumber, clockTick);
        }
        /// <summary>
        /// Returns the calibrated value at a tick by linear interpolation between the two nearest
        /// samples. It returns -1 when the channel's newest stored chunk does not start after the
        /// tick yet, and 0 when no chunk is found or on an exception. Temperature channels return
        /// the interpolated raw value, e.g. 2537, without dividing by 100.
        /// </summary>
        public double GetValueAtTime(int channelNumber, long clockTick)
        {
            double value = 0;
            try
            {
                long ticksperSample = GetTicksperSample(channelNumber);
                List<RTDataChunk> dataChunks = GetDataChunkbyChannel(channelNumber);
                // The newest chunk timestamp must lie after clockTick. While that timestamp
                // belongs to the last stored chunk, the chunk found below is never the last one,
                // so chunkIndex + 1 exists when interpolation spills over.
                if (CheckIfADCDataRead(channelNumber, clockTick))
                {
                    // Chunk whose start is at or before the tick and whose successor starts after
                    // it.
                    int chunkIndex = GetDataChunkIndex(channelNumber, clockTick);
                    if (chunkIndex >= 0)
                    {
                        RTDataChunk dataChunk = dataChunks[chunkIndex];
                        if (dataChunk.ChannelInfo.ContainsKey(channelNumber))
                        {
                            List<ushort> samples = dataChunk.ChannelInfo[channelNumber].Data;
                            // Both operands are long, so this divides in integers before the
                            // Floor. Example: 26,512 ticks into a chunk at 10605 per sample gives
                            // index 2, with samples 2 and 3 surrounding the tick.
                            double newIndex = (clockTick - dataChunk.TimeStamp) / ticksperSample;
                            int index1 = (int)Math.Floor(newIndex);
                            int index2 = index1 + 1;
                            long index1Time = dataChunk.TimeStamp + (ticksperSample * index1);
                            long index2Time = dataChunk.TimeStamp + (ticksperSample * index2);
                            double sampleValue1 = 0;

                            // An index past the chunk end falls back to its last sample.
                            if (index1 < samples.Count)
                            {
                                sampleValue1 = samples[index1];
                            }
                            else
                            {
                                sampleValue1 = samples.Last();
                            }

                            double sampleValue2 = 0;

                            // When the right-hand sample is beyond this chunk, it is taken from
                            // the start of the next chunk, or from its last sample if that chunk
                            // is shorter.
                            if (index2 >= samples.Count)
                            {
                                int remainingIndex = index2 - samples.Count;
                                RTDataChunk nextdataChunk = dataChunks[chunkIndex + 1];
                                if (nextdataChunk.ChannelInfo[channelNumber].Data.Count > remainingIndex)
                                    sampleValue2 = nextdataChunk.ChannelInfo[channelNumber].Data[remainingIndex];
                                else
                                    sampleValue2 = nextdataChunk.ChannelInfo[channelNumber].Data.Last();
                            }
                            else
                            {
                                sampleValue2 = samples[index2];
                            }

                            // Continuing the example: the tick is 5,302 ticks past sample 2, so
                            // the factor is 5302 / 10605 ≈ 0.5. Between 2000 and 2100 that gives
                            // about 2049.99, truncated to 2049 before decoding.
                            int newSampleValue = (int)GetInterpolatedValue(clockTick, index1Time, index2Time, sampleValue1, sampleValue2);
                            // Temperature values are interpolated in raw units and returned
                            // undecoded.
                            if (channelNumber != (int)MeasurementChannels.Temperature_Pin40 && channelNumber != (int)MeasurementChannels.Temperature_Pin42)
                                value = Decode12BitADCValue(channelNumber, newSampleValue);
                            else
                                value = newSampleValue;
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - GetValueAtTime(): Requied Channel data not found, channel number : " + channelNumber);
                        }
                    }
                }
                else
                {
                    return -1; // No sufficient data
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - GetValueAtTime(): " + E);
            }
            return value;
        }

        /// <summary>
        /// Averages GetValueAtTime at every sample period from startClockTick up to, but not
        /// including, startClockTick + timeInterval. -1 results for data not yet read are included
        /// in the sum. An empty range divides 0 by 0 and returns NaN. Example: 1000 ticks on a coil
        /// channel at 2424 per sample reads one point.
        /// </summary>
        public double GetAverageValue(int channelNumber, long startClockTick, long timeInterval, string ParamDesc = "")
        {
            double dAvgval = 0;
            long m_TicksPerSamples = GetTicksperSample(channelNumber);
            double sampleValTemp = 0;
            double sampleCounter = 0;
            List<double> lstsample_val = new List<double>();

            List<long> Lst_cloaktick = new List<long>();
            // The step is the channel's sample period, so each point lands on the sample grid
            // relative to startClockTick.
            for (long i = startClockTick; i < startClockTick + timeInterval; i += m_TicksPerSamples)
            {
                double sampleval_Temp = GetValueAtTime(channelNumber, i);
                sampleValTemp += sampleval_Temp;
                lstsample_val.Add(sampleval_Temp);
                Lst_cloaktick.Add(i);

                sampleCounter++;
            }
            // With the configuration switch on, every point is appended to
            // MeasurementRawValues.csv.
            if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Enable_MeasurementDatalogging))
                LogMeasurementData(channelNumber, startClockTick, timeInterval, ParamDesc, lstsample_val, Lst_cloaktick);
            dAvgval = (sampleValTemp / sampleCounter);
            return dAvgval;
        }
        /// <summary>
        /// Appends a header line and one line per point to MeasurementRawValues.csv. The last line
        /// also carries the most frequent value, rounded to 3 decimals.
        /// </summary>
        private void LogMeasurementData(int channelNumber, long startClockTick, long timeInterval, string ParamDesc, List<double> sample_val_lst, List<long> Clk_tick_lst)
        {
            try
            {
                string csvpath = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\MeasurementRawValues.csv";
                using (StreamWriter writer = new StreamWriter(csvpath, true))
                {
                    string ChannelDesc = ((MeasurementChannels)channelNumber).ToString();
                    // The header is written on every call, so the file holds a header before each
                    // block.
                    writer.WriteLine("ParamDesc,Channel,MeasurementStartTime,MeasurementStopTime,Cloaktick,Samples,Most occuring Value");
                    List<double> duplicateIdentifierList = new List<double>();
                    for (int i = 0; i < sample_val_lst.Count; i++)
                    {

                        duplicateIdentifierList.Add(sample_val_lst[i]);
                        string str = string.Format("{0},{1},{2},{3},{4},{5},{6}", ParamDesc, ChannelDesc, startClockTick, startClockTick + timeInterval, Clk_tick_lst[i], sample_val_lst[i], " ");
                        if (i == (sample_val_lst.Count - 1))
                        {
                            // Rounding to 3 decimals groups nearly equal readings, e.g. 4.99951
                            // and 5.00049 both become 5.
                            var duplicateIdentifierList2 = duplicateIdentifierList.Select(x => Math.Round(x, 3)).ToList();
                            // GroupBy keeps first-appearance order and OrderByDescending is
                            // stable, so among equally frequent values the earliest one wins.
                            var mostOccuringValue = duplicateIdentifierList2.GroupBy(x => x).OrderByDescending(y => y.Count()).Select(z => z.Key).First();
                            str = string.Format("{0},{1},{2},{3},{4},{5},{6}", ParamDesc, ChannelDesc, startClockTick, startClockTick + timeInterval, Clk_tick_lst[i], sample_val_lst[i], mostOccuringValue);
                        }
                        writer.WriteLine(str);
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "LogMeasurementData -> " + E);
            }
        }

        /// <summary>
        /// Default window is 0.0001 s, about 10,000 ticks. The ParamDesc argument is not passed on;
        /// an empty description is sent instead.
        /// </summary>
        public double GetAverageValue(long channelNumber, double startTime, double timeIntervalInSeconds = 0.0001, string ParamDesc = "")
        {
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);

            return GetAverageValue((int)channelNumber, startClockTick, timeInterval, "");
        }
        /// <summary>
        /// Seconds-based wrapper that also reports the smallest and largest point.
        /// </summary>
        public double GetAverageValue(int channelNumber, double startTime, double timeIntervalInSeconds, out double minValue, out double maxValue)
        {
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);

            return GetAverageValue(channelNumber, startClockTick, timeInterval, out minValue, out maxValue);
        }
        /// <summary>
        /// Same stepping as the plain average, plus min and max. A zero start or zero interval is
        /// widened to the stored data range. With no points, min and max become -1 and the average
        /// is NaN.
        /// </summary>
        public double GetAverageValue(int channelNumber, long startClockTick, long timeInterval, out double minValue, out double maxValue)
        {
            double dAvgval = 0;
            long m_TicksPerSamples = GetTicksperSample(channelNumber);
            minValue = double.MaxValue;
            maxValue = double.MinValue;
            double sampleValTemp = 0;
            double sampleCounter = 0;

            var dataChunks = GetDataChunkbyChannel(channelNumber);
            // A zero start means the first chunk's timestamp; a zero interval means up to the last
            // chunk's timestamp.
            if (startClockTick == 0)
            {
                if (dataChunks.Count > 0)
                    startClockTick = dataChunks.First().TimeStamp;
            }
            if (timeInterval == 0)
            {
                if (dataChunks.Count > 0)
                    timeInterval = dataChunks.Last().TimeStamp - startClockTick;
            }
            for (long i = startClockTick; i < startClockTick + timeInterval; i += m_TicksPerSamples)
            {
                double dValue = GetValueAtTime(channelNumber, i);
                minValue = Math.Min(minValue, dValue);
                maxValue = Math.Max(maxValue, dValue);
                sampleValTemp += dValue;
                sampleCounter++;
            }
            // The seeds survive only when no point was read.
            if (minValue == double.MaxValue) minValue = -1;
            if (maxValue == double.MinValue) maxValue = -1;
            dAvgval = (sampleValTemp / sampleCounter);
            return dAvgval;
        }

        /// <summary>
        /// Steps through the window and returns true as soon as the running maximum is strictly
        /// above expectedVolt. An expectedVolt of -1 skips the scan and returns false, leaving min
        /// at double.MaxValue and max at double.MinValue.
        /// </summary>
        public bool GetCrossOverValue(int channelNumber, double startTime, double timeIntervalInSeconds, double expectedVolt, out double minValue, out double maxValue)
        {
            bool bExpextedVoltReached = false;
            minValue = double.MaxValue;
            maxValue = double.MinValue;
            // -1 is the caller's way of saying there is no expected voltage.
            if (expectedVolt != -1)
            {
                long startClockTick = GetTicksForTime(startTime);
                long timeInterval = GetTicksForTime(timeIntervalInSeconds);
                long m_TicksPerSamples = GetTicksperSample(channelNumber);

                var dataChunks = GetDataChunkbyChannel(channelNumber);
                if (startClockTick == 0)
                {
                    if (dataChunks.Count > 0)
                        startClockTick = dataChunks.First().TimeStamp;
                }
                if (timeInterval == 0)
                {
                    if (dataChunks.Count > 0)
                        timeInterval = dataChunks.Last().TimeStamp - startClockTick;
                }
                for (long i = startClockTick; i < startClockTick + timeInterval; i += m_TicksPerSamples)
                {
                    double dValue = GetValueAtTime(channelNumber, i);
                    minValue = Math.Min(minValue, dValue);
                    maxValue = Math.Max(maxValue, dValue);
                    // Stops at the first point above the target, so min and max cover only the
                    // points read up to then.
                    if (maxValue > expectedVolt)
                    {
                        bExpextedVoltReached = true;
                        break;
                    }
                }
            }
            return bExpextedVoltReached;
        }
        /// <summary>
        /// Seconds-based wrapper that also reports the times of the minimum and maximum.
        /// </summary>
        public double GetAverageValue(int channelNumber, double startTime, double timeIntervalInSeconds, out double minValue, out double maxValue, out double minTime, out double maxTime, int avgSampleCnt = -1)
        {
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);

            return GetAverageValue(channelNumber, startClockTick, timeInterval, out minValue, out maxValue, out minTime, out maxTime, avgSampleCnt);
        }
        /// <summary>
        /// Like the min/max average but also returns min and max times in seconds (ticks / 1e8).
        /// With avgSampleCnt set, min and max are taken from averages of avgSampleCnt consecutive
        /// points starting at each position, while the returned average still uses single points.
        /// Times default to the window start.
        /// </summary>
        public double GetAverageValue(int channelNumber, long startClockTick, long timeInterval, out double minValue, out double maxValue, out double minTime, out double maxTime, int avgSampleCnt = -1)
        {
            double dAvgval = 0;
            long m_TicksPerSamples = GetTicksperSample(channelNumber);
            minValue = double.MaxValue;
            maxValue = double.MinValue;
            // Ticks divided by 100,000,000 give seconds, matching the 10 ns tick.
            minTime = startClockTick / 100000000.0;
            maxTime = startClockTick / 100000000.0;
            double sampleValTemp = 0;
            double sampleCounter = 0;
            var dataChunks = GetDataChunkbyChannel(channelNumber);
            if (startClockTick == 0)
            {
                if (dataChunks.Count > 0)
                    startClockTick = dataChunks.First().TimeStamp;
            }
            if (timeInterval == 0)
            {
                if (dataChunks.Count > 0)
                    timeInterval = dataChunks.Last().TimeStamp - startClockTick;
            }
            // -1 selects plain per-point min and max; any other value selects sliding window
            // averages.
            if (avgSampleCnt != -1)
            {
                List<double> dSampleTempSum = new List<double>();
                for (long i = startClockTick; i < startClockTick + timeInterval; i += m_TicksPerSamples)
                {
                    long i1 = i;
                    double averageValue = 0;
                    int stepCount = 0;
                    bool isBreak = false;
                    // Example with avgSampleCnt 3: the window at i averages the values at i, i + T
                    // and i + 2T, where T is the sample period.
                    for (; stepCount < avgSampleCnt; stepCount++)
                    {
                        double dSampleTemp = GetValueAtTime(channelNumber, i1);
                        // A -1 point means data not yet read. The window stops there, and a window
                        // with no valid first point ends the whole scan.
                        if (dSampleTemp == -1)
                        {
                            if (stepCount == 0)
                            {
                                isBreak = true;
                            }
                            break;
                        }
                        averageValue += dSampleTemp;
                        i1 += m_TicksPerSamples;
                    }

                    if (isBreak)
                    {
                        break;
                    }

                    // A window cut short by -1 is averaged over the points it did collect.
                    dSampleTempSum.Add(averageValue / stepCount);
                    // The time is updated whenever this window equals the running min or max, so
                    // ties move the time to the later window.
                    if (dSampleTempSum.Min() == averageValue / stepCount)
                    {
                        minTime = (i / 100000000.0);
                    }
                    if (dSampleTempSum.Max() == averageValue / stepCount)
                    {
                        maxTime = (i / 100000000.0);
                    }

                    // The overall average uses one point per position, not the window averages.
                    double dValue = GetValueAtTime(channelNumber, i);
                    sampleValTemp += dValue;
                    sampleCounter++;

                }
                // Window averages give the reported min and max.
                minValue = dSampleTempSum.Min();
                maxValue = dSampleTempSum.Max();

                dAvgval = (sampleValTemp / sampleCounter);
            }
            else
            {
                // Per-point mode: ties again move minTime and maxTime to the later point.
                for (long i = startClockTick; i < startClockTick + timeInterval; i += m_TicksPerSamples)
                {
                    double dValue = GetValueAtTime(channelNumber, i);
                    minValue = Math.Min(minValue, dValue);
                    maxValue = Math.Max(maxValue, dValue);
                    if (minValue == dValue)
                    {
                        minTime = (i / 100000000.0);
                    }
                    if (maxValue == dValue)
                    {
                        maxTime = (i / 100000000.0);
                    }
                    sampleValTemp += dValue;
                    sampleCounter++;
                }
                if (minValue == double.MaxValue) minValue = -1;
                if (maxValue == double.MinValue) maxValue = -1;
                dAvgval = (sampleValTemp / sampleCounter);
            }
            return dAvgval;
        }

        /// <summary>
        /// Seconds-based wrapper over the tick version.
        /// </summary>
        public (List<double> lstSamplesVal, bool isDateValid) GetListOfValForGvnInterval(int channelNumber, double startTime, double timeIntervalInSeconds)
        {
            long startClkTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);
            return GetListOfValForGvnInterval(channelNumber, startClkTick, timeInterval);
        }

        /// <summary>
        /// Returns every decoded sample from the one nearest the start tick up to the one nearest
        /// the end tick, walking across chunks. The list is empty when the newest chunk does not
        /// start after the start tick or the start chunk is not found. isDateValid turns false only
        /// when the channel is missing while a separate end chunk is handled.
        /// </summary>
        public (List<double> lstSamplesVal, bool isDateValid) GetListOfValForGvnInterval(int channelNumber, long startClkTick, long timeInterval)
        {
            List<double> listSamples = new List<double>();
            bool isDateValid = true;
            try
            {
                long ticksperSample = GetTicksperSample(channelNumber);
                List<RTDataChunk> dataChunks = GetDataChunkbyChannel(channelNumber);
                // The same readiness check as GetValueAtTime. A false result returns an empty list
                // with isDateValid still true.
                if (CheckIfADCDataRead(channelNumber, startClkTick))
                {
                    long endTicks = startClkTick + timeInterval;

                    int startChunkInd = GetDataChunkIndex(channelNumber, startClkTick);
                    int EndChunkInd = GetDataChunkIndex(channelNumber, endTicks);
                    // -1 means the start tick lies outside the stored chunks; nothing is returned.
                    if (startChunkInd >= 0)
                    {
                        RTDataChunk DataChunkStart = dataChunks[startChunkInd];
                        if (DataChunkStart.ChannelInfo.ContainsKey(channelNumber))
                        {
                            List<ushort> channelDataSampleVals = DataChunkStart.ChannelInfo[channelNumber].Data;
                            // Index of the sample at or just before the start tick, clamped to the
                            // chunk length.
                            int startSampleInd = GetSampleIndex(startClkTick, ticksperSample, DataChunkStart, channelNumber);
                            int EndSampleInd = channelDataSampleVals.Count;
                            // An EndChunkInd equal to startChunkInd stops at the end sample in that
                            // chunk; -1 means the end tick was not located, so only the start chunk
                            // is read to its end.
                            if (EndChunkInd > 0 && (startChunkInd != EndChunkInd))
                            {
                                RTDataChunk DataChunk_End = dataChunks[EndChunkInd];
                                if (DataChunkStart.ChannelInfo.ContainsKey(channelNumber))
                                {
                                    EndSampleInd = GetSampleIndex(endTicks, ticksperSample, DataChunk_End, channelNumber);
                                }
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - GetListOfValForGvnInterval(): Requied Channel data not found, channel number : " + channelNumber);
                                    isDateValid = false;
                                }
                            }
                            else
                            {
                                if (startChunkInd == EndChunkInd)
                                    EndSampleInd = GetSampleIndex(endTicks, ticksperSample, DataChunkStart, channelNumber);
                                EndChunkInd = startChunkInd;
                            }
                            // Every chunk between start and end is read in full except the first,
                            // which starts at startSampleInd, and the last, which stops at
                            // EndSampleInd.
                            for (int iChunkInd = startChunkInd; iChunkInd <= EndChunkInd; iChunkInd++)
                            {
                                RTDataChunk dataChunk = dataChunks[iChunkInd];
                                if (dataChunk.ChannelInfo.ContainsKey(channelNumber))
                                {
                                    channelDataSampleVals = dataChunk.ChannelInfo[channelNumber].Data;
                                    int iStartInd = 0;
                                    int iEndInd = channelDataSampleVals.Count;
                                    if (iChunkInd == startChunkInd)
                                    {
                                        iStartInd = startSampleInd;
                                    }
                                    // The end index is exclusive, so the sample at the end
                                    // position itself is not included.
                                    if (iChunkInd == EndChunkInd) iEndInd = EndSampleInd;
                                    for (int i = iStartInd; i < iEndInd; i++)
                                    {
                                        ushort sample12BitADCVal = channelDataSampleVals[i];

                                        double samplevalue = Decode12BitADCValue(channelNumber, sample12BitADCVal);
                                        listSamples.Add(samplevalue);
                                    }
                                }
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - GetListOfValForGvnInterval(): Requied Channel data not found, channel number : " + channelNumber);
                        }

                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "GRLRTDataManager - GetListOfValForGvnInterval(): " + E);
            }
            return (listSamples, isDateValid);
        }

        /// <summary>
        /// Index of the sample at or before a tick within a chunk, clamped to the sample count.
        /// </summary>
        private static int GetSampleIndex(long startClockTick, long m_TicksPerSamples, RTDataChunk DataChunk, int channelNumber)
        {
            int SampleIndex = 0;
            // Both operands are long, so the division truncates before Floor. Example: 31,815
            // ticks at 10605 per sample gives 3.
            double newIndex = (startClockTick - DataChunk.TimeStamp) / m_TicksPerSamples;
            int StartSampleInd = (int)Math.Floor(newIndex);
            List<ushort> channelDataSampleVals = DataChunk.ChannelInfo[channelNumber].Data;
            // An index past the end becomes Count, which callers treat as an exclusive bound.
            if (StartSampleInd < channelDataSampleVals.Count)
            {
                SampleIndex = StartSampleInd;
            }
            else
            {
                SampleIndex = channelDataSampleVals.Count;
            }

            return SampleIndex;
        }

        /// <summary>
        /// Converts the window to ticks and hands it to UpdateEdgeList.
        /// </summary>
        public RTDataMeasInfo GetEdgeList(int channelNumber, double startTime, double timeIntervalInSeconds, Edge edgeRef)
        {
            long clockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);
            RTDataMeasInfo edgeInfoArgs = UpdateEdgeList(channelNumber, clockTick, timeInterval, edgeRef);
            return edgeInfoArgs;
        }
        /// <summary>
        /// Finds edges with a hysteresis state machine. A point below LowRef arms a rising edge and
        /// one above HighRef arms a falling edge. An armed rising edge records its time at the
        /// first point at or above Reference and is committed once a point reaches HighRef; falling
        /// edges mirror this with LowRef. Edge times are in ticks and include the one-period step
        /// already added. Also collects min, max and average.
        /// </summary>
        public RTDataMeasInfo UpdateEdgeList(int chNum, long startClockTick, long timeInterval, Edge edgeRef)
        {
            RTDataMeasInfo edgeInfoArgs = new RTDataMeasInfo();
            double edgeF_Time = 0;
            double edgeR_Time = 0;
            try
            {
                List<RTDataChunk> dataChunk = GetDataChunkbyChannel(chNum);
                // No chunks for the channel returns an empty result with no edges.
                if (dataChunk.Count <= 0) return edgeInfoArgs;

                long m_TicksPerSamples = GetTicksperSample(chNum);

                double LowerBand = 0;
                double UpperBand = 0;
                double RefBand = 0;

                LowerBand = edgeRef.LowRef;
                RefBand = edgeRef.Reference;
                UpperBand = edgeRef.HighRef;

                double currentSample = 0;

                edgeInfoArgs.VoltMin = double.MaxValue;
                edgeInfoArgs.VoltMax = double.MinValue;

                double sampleValTemp = 0;
                double sampleCounter = 0;

                long dataStartTicks = dataChunk.First().TimeStamp;
                long dataStopTicks = dataChunk.Last().TimeStamp;

                {
                    // Zero arguments expand to the whole stored range.
                    if (startClockTick == 0)
                        startClockTick = dataStartTicks;
                    if (timeInterval == 0)
                        timeInterval = dataStopTicks - startClockTick;
                    // The window is clamped to lie between the first and last chunk timestamps.
                    if (startClockTick < dataStartTicks)
                        startClockTick = dataStartTicks;
                    if (timeInterval > dataStopTicks - startClockTick)
                        timeInterval = dataStopTicks - startClockTick;

                    // NO_EDGE means no band has been crossed yet, so the first point below LowRef
                    // or above HighRef decides what to look for.
                    EdgeType prevState = EdgeType.NO_EDGE;
                    bool isWaiting = false;
                    double previousSample = 0;
                    double RisingTime = 0;
                    double fallingTime = 0;
                    for (long i = startClockTick; i < startClockTick + timeInterval;)
                    {
                        double dValue = GetValueAtTime(chNum, i);
                        edgeInfoArgs.VoltMin = Math.Min(edgeInfoArgs.VoltMin, dValue);
                        edgeInfoArgs.VoltMax = Math.Max(edgeInfoArgs.VoltMax, dValue);

                        sampleValTemp += dValue;
                        // i is advanced before the edge logic, so a recorded edge time is one
                        // sample period after the point that crossed.
                        i += m_TicksPerSamples;
                        sampleCounter++;

                        // Example with LowRef 1, Reference 2.5 and HighRef 4: points 0.5, 3 and
                        // 4.5 arm at 0.5, record the time at 3, and commit a rising edge at 4.5.
                        if (prevState == EdgeType.RISING && dValue >= RefBand)
                        {
                            if (!isWaiting)
                            {
                                if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING)
                                {
                                    // The time is recorded only for BOTH or RISING requests;
                                    // edgeR_Time stays 0 here.
                                    RisingTime = i + edgeR_Time;
                                }
                                isWaiting = true;
                            }
                            // Reaching HighRef commits the edge and switches to looking for a
                            // falling edge.
                            if (dValue >= UpperBand)
                            {
                                prevState = EdgeType.FALLING;
                                if (edgeRef.Type == EdgeType.BOTH || (edgeRef.Type == EdgeType.RISING && isWaiting))
                                {
                                    edgeInfoArgs.EdgeList.Add(new EdgeData(RisingTime, EdgeType.RISING));
                                }
                                isWaiting = false;
                            }
                            if (RefBand <= LowerBand)
                                isWaiting = false;
                        }
                        else if (prevState == EdgeType.FALLING && dValue <= RefBand)
                        {
                            // Falling mirror: the time is recorded at the first point at or below
                            // Reference, and the edge is committed at LowRef.
                            if (!isWaiting)
                            {
                                if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING)
                                {
                                    edgeF_Time = i + edgeR_Time;
                                }
                                isWaiting = true;
                            }
                            // Reaching LowRef commits the falling edge and switches back to
                            // looking for a rising edge.
                            if (dValue <= LowerBand)
                            {
                                prevState = EdgeType.RISING;
                                if (edgeRef.Type == EdgeType.BOTH || (edgeRef.Type == EdgeType.FALLING && isWaiting))
                                {
                                    edgeInfoArgs.EdgeList.Add(new EdgeData(edgeF_Time, EdgeType.FALLING));
                                }
                                isWaiting = false;
                            }
                            if (dValue >= UpperBand)
                                isWaiting = false;
                        }
                        else
                        {

                            // Outside an armed edge, points below LowRef or above HighRef pick the
                            // next edge direction.
                            if (dValue < LowerBand)
                            {
                                prevState = EdgeType.RISING;
                                isWaiting = false;
                            }
                            else if (dValue > UpperBand)
                            {
                                prevState = EdgeType.FALLING;
                                isWaiting = false;
                            }
                        }

                        previousSample = dValue;
                    }
                    // The average includes every point read, including -1 values for data not yet
                    // available.
                    edgeInfoArgs.VoltAvg = sampleValTemp / sampleCounter;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "RTDataManager->UpdateEdgeList() " + e);
            }
            return edgeInfoArgs;
        }
        /// <summary>
        /// Seconds-based wrapper; the tick version returns 0 when nothing crosses.
        /// </summary>
        public long GetClockTickForValue(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);
            return GetClockTickForValue(channelNumber, startClockTick, timeInterval, thresholdValue, isRisingEdge);
        }
        /// <summary>
        /// Scans forward one sample period at a time from the start. For a rising edge, it returns
        /// the first tick whose value is above the threshold and above the previous point; a
        /// falling edge mirrors both comparisons. Returns 0 when no point qualifies. Zero start or
        /// interval expands to the stored range.
        /// </summary>
        public long GetClockTickForValue(int channelNumber, long startClockTick, long timeInterval, double thresholdValue, bool isRisingEdge)
        {
            var dataChunks = GetDataChunkbyChannel(channelNumber);
            if (startClockTick == 0)
            {
                if (dataChunks.Count > 0)
                    startClockTick = dataChunks.First().TimeStamp;
            }
            if (timeInterval == 0)
            {
                if (dataChunks.Count > 0)
                    timeInterval = dataChunks.Last().TimeStamp - startClockTick;
            }
            long m_TicksPerSamples = GetTicksperSample(channelNumber);
            long triggerTime = 0;

            long sampleIterator = m_TicksPerSamples;
            // The baseline is the average over a single sample period, which is just the value at
            // the start tick.
            double dLastSampleValue = GetAverageValue(channelNumber, startClockTick, sampleIterator, "");

            for (long i = startClockTick + sampleIterator; i < startClockTick + timeInterval; i += sampleIterator)
            {
                double dValue = GetValueAtTime(channelNumber, i);

                if (isRisingEdge)
                {
                    // Example with threshold 2: points 1.5, 2.5 give a rising match at the 2.5
                    // point. Points 1.5, 2.5, 2.4 would still match at 2.5.
                    if (thresholdValue < dValue && dLastSampleValue < dValue)
                    {
                        return i;
                    }
                }
                else
                {
                    if (thresholdValue > dValue && dLastSampleValue > dValue)
                    {
                        return i;
                    }
                }
                dLastSampleValue = dValue;
            }

            // 0 means not found; callers such as GetCrossOverTime test for it.
            return triggerTime;
        }
        /// <summary>
        /// Seconds-based wrapper. An exception becomes -1.
        /// </summary>
        public long GetClockTickForValue_InReverse(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            long clockTime;

            try
            {
                long clockTick = GetTicksForTime(startTime);
                long timeInterval = GetTicksForTime(timeIntervalInSeconds);
                clockTime = GetClockTickForValue_InReverse(channelNumber, clockTick, timeInterval, thresholdValue, isRisingEdge);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "RTDataManager -> GetClockTickForValue_InReverse() " + e.ToString());
                clockTime = -1;
            }
            return clockTime;
        }
        /// <summary>
        /// Scans backwards from startClockTick down to startClockTick - timeInterval, with the same
        /// threshold-and-direction test as the forward search, but compared with the later
        /// neighbouring point. Returns -1 when nothing matches or no chunks exist.
        /// </summary>
        public long GetClockTickForValue_InReverse(int channelNumber, long startClockTick, long timeInterval, double thresholdValue, bool isRisingEdge)
        {
            long triggerTime = -1;
            try
            {
                long m_TicksPerSamples = GetTicksperSample(channelNumber);
                var dataChunks = GetDataChunkbyChannel(channelNumber);
                if (!(dataChunks.Count > 0))
                    return triggerTime;
                // A start at or below 0, or after the newest chunk, becomes the newest chunk's
                // timestamp.
                if (startClockTick <= 0 || startClockTick > dataChunks.Last().TimeStamp)
                {
                    startClockTick = dataChunks.Last().TimeStamp;
                }
                // The lower bound is clamped at 0 and is exclusive.
                long StopClockTick = startClockTick - timeInterval;
                if (StopClockTick < 0)
                    StopClockTick = 0;

                long sampleIterator = m_TicksPerSamples;
                // The baseline is the value at the start tick.
                double dLastSampleValue = GetAverageValue(channelNumber, startClockTick, sampleIterator, "");

                // Each step moves one sample period earlier.
                for (long i = startClockTick - sampleIterator; i > StopClockTick; i -= m_TicksPerSamples)
                {
                    double dValue = GetValueAtTime(channelNumber, i);

                    if (isRisingEdge)
                    {
                        if (thresholdValue < dValue && dLastSampleValue < dValue)
                        {
                            return i;
                        }
                    }
                    else
                    {
                        if (thresholdValue > dValue && dLastSampleValue > dValue)
                        {
                            return i;
                        }
                    }
                    dLastSampleValue = dValue;

                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "RTDataManager -> GetClockTickForValue_InReverse()" + e.ToString());
            }


            return triggerTime;
        }



        /// <summary>
        /// Newest stored chunk start, in seconds, for the channel's group. An unknown channel gives
        /// -1 ticks, about -1e-8 s.
        /// </summary>
        public double GetCurrentMaxADCTimeStamp(int iChannel)
        {
            long m_TimeStamp = GetCurrentADCread(iChannel);
            return GetTimeForTicks(m_TimeStamp);
        }
        /// <summary>
        /// Seconds-based wrapper around the tick check.
        /// </summary>
        public bool CheckIfADCDataRead(int ichannel, double cclineTimeStampSeconds)
        {
            return CheckIfADCDataRead(ichannel, GetTicksForTime(cclineTimeStampSeconds));
        }
        /// <summary>
        /// True when the newest stored chunk for the channel's group starts after the given tick.
        /// Example: with the newest chunk at 5,000,000 ticks, tick 4,999,999 is ready and 5,000,000
        /// is not. Samples inside the newest chunk therefore count as not ready. A false result
        /// comes back without waiting.
        /// </summary>
        public bool CheckIfADCDataRead(int ichannel, long ccLineTimeStamp)
        {
            try
            {
                long m_TimeStamp = GetCurrentADCread(ichannel);

                long tempTimeStamp = m_TimeStamp;
                int iRetrylimit = 0;
                while (true)
                {
                    // Strictly greater: a tick equal to the newest chunk start is not ready.
                    if (m_TimeStamp > ccLineTimeStamp)
                    {
                        break;
                    }
                    else
                    {
                        if (tempTimeStamp == m_TimeStamp)
                        {
                            iRetrylimit += 1;
                            return false;
                        }

                        System.Threading.Thread.Sleep(100);
                        tempTimeStamp = m_TimeStamp;
                        if (iRetrylimit >= m_retryCount)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - CheckIfADCDataRead(): " + E);
            }
            return true;
        }
        public double GetMaxValueOfChannel(int ichannel, double startTime, double stopTime)
        {
            double dValue = -1;

            return dValue;
        }

        /// <summary>
        /// Steps through the window and returns the distance between the largest and smallest
        /// point. The minimum is seeded with the value at startTick and the maximum with 0.
        /// </summary>
        public double GetPeaktoPeakVoltage(int ichannel, long startTick, long timeintervaltick)
        {
            double dPkPkVal = -1;
            double dMaxVal = 0;
            // Seeding with a real point keeps a window of all-positive values from reporting 0 as
            // its minimum.
            double dMinval = GetValueAtTime(ichannel, startTick);
            long lngChDataChunkTicks = GetTicksperSample(ichannel);
            double dTempval = 0;

            for (long i = startTick; i < (startTick + timeintervaltick); i = i + lngChDataChunkTicks)
            {
                dTempval = GetValueAtTime(ichannel, i);
                dMaxVal = Math.Max(dMaxVal, dTempval);
                dMinval = Math.Min(dMinval, dTempval);
            }
            dPkPkVal = Math.Abs(dMaxVal - dMinval);

            return dPkPkVal;
        }

        /// <summary>
        /// Peak-to-peak crossing search with the same retry rule as GetCrossOverTime, but keeping
        /// the edge direction. The default lowerLimitPerc of 1 makes the retry threshold 0. A
        /// result of tick 0 becomes 0 s.
        /// </summary>
        public double GetpeaktoPeakCrossoverTime(int iChannel, double Starttime, double dCrossOverVoltage, int lowerLimitPerc = 1, bool IsraiseEdge = false)
        {
            long cltime = 0;
            long StartTimeTicks = GetTicksForTime(Starttime);
            cltime = GetPkPkCrossOverTime(iChannel, StartTimeTicks, 0, dCrossOverVoltage, IsraiseEdge);
            // Tick 0 means no crossing was found on the first pass.
            if (cltime == 0)
            {
                cltime = GetPkPkCrossOverTime(iChannel, StartTimeTicks, 0, dCrossOverVoltage - (dCrossOverVoltage * lowerLimitPerc), IsraiseEdge);
            }
            return GetTimeForTicks(cltime);
        }

        /// <summary>
        /// Same scan as GetClockTickForValue, but the baseline is a peak-to-peak value over one
        /// sample period rather than a point value. For a single positive point v, the max starts
        /// at 0 and becomes v, and the min is v, so the baseline is 0.
        /// </summary>
        private long GetPkPkCrossOverTime(int channelNumber, long startClockTick, long timeInterval, double thresholdValue, bool isRisingEdge)
        {
            var dataChunks = GetDataChunkbyChannel(channelNumber);
            if (startClockTick == 0)
            {
                if (dataChunks.Count > 0)
                    startClockTick = dataChunks.First().TimeStamp;
            }
            if (timeInterval == 0)
            {
                if (dataChunks.Count > 0)
                    timeInterval = dataChunks.Last().TimeStamp - startClockTick;
            }
            long m_TicksPerSamples = GetTicksperSample(channelNumber);
            long triggerTime = 0;

            long sampleIterator = m_TicksPerSamples;
            // Later points are compared with instantaneous values, not peak-to-peak ones.
            double dLastSampleValue = GetPeaktoPeakVoltage(channelNumber, startClockTick, sampleIterator);

            for (long i = startClockTick + sampleIterator; i < startClockTick + timeInterval; i += sampleIterator)
            {
                double dValue = GetValueAtTime(channelNumber, i);

                if (isRisingEdge)
                {
                    if (thresholdValue < dValue && dLastSampleValue < dValue)
                    {
                        return i;
                    }
                }
                else
                {
                    if (thresholdValue > dValue && dLastSampleValue > dValue)
                    {
                        return i;
                    }
                }
                dLastSampleValue = dValue;
            }

            return triggerTime;
        }


        /// <summary>
        /// Seconds-based wrapper around the tick overload.
        /// </summary>
        public double GetPeaktoPeakVoltage(int ichannel, double startTime, double timeIntervalSecs)
        {
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalSecs);
            return GetPeaktoPeakVoltage(ichannel, startClockTick, timeInterval);
        }

        /// <summary>
        /// Sinusoidal variant of the crossing search with the same retry rule. duration is a tick
        /// count measured from the start, used to confirm a rising crossing.
        /// </summary>
        public double GetSinusoidalPkpKCrossOverTime(int channelNumber, double Starttime, double dCrossOverVoltage, int lowerLimitPerc, double dCrossOverVotlageDuration, bool IsraiseEdge, int duration)
        {
            long cltime = 0;
            long startTicks = GetTicksForTime(Starttime);
            cltime = GetSinusoidalPkPkCrossOverTime(channelNumber, startTicks, 0, dCrossOverVoltage, IsraiseEdge, duration);
            if (cltime == 0)
            {
                cltime = GetSinusoidalPkPkCrossOverTime(channelNumber, startTicks, 0, dCrossOverVoltage - (dCrossOverVoltage * lowerLimitPerc), IsraiseEdge, duration);
            }
            return GetTimeForTicks(cltime);
        }

        /// <summary>
        /// Maps a measurement channel to a calibration-bank index. In MPP_TPR the four main
        /// channels map to 2, 3, 0 and 1. In MPP_TPT and C3_TPT, named channels map to their
        /// VSB_CalibrationChannels values and every other channel passes through unchanged. Any
        /// other mode gives -1.
        /// </summary>
        public int Convert_MeasurementChannelIndTo_VSBCalibChannelIndex(MeasurementChannels chanInd)
        {
            int vsbCHanInd = -1;
            // MPP_TPR uses fixed numbers instead of enum members, and other channels give -1.
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
            {
                if (chanInd == MeasurementChannels.Coil_Voltage)
                    vsbCHanInd = 2;
                else if (chanInd == MeasurementChannels.Coil_Current)
                    vsbCHanInd = 3;
                else if (chanInd == MeasurementChannels.Rectified_Voltage)
                    vsbCHanInd = 0;
                else if (chanInd == MeasurementChannels.Rectified_Current)
                    vsbCHanInd = 1;
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT || FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                // In the TPT modes unmatched channels fall through to their own enum value.
                if (chanInd == MeasurementChannels.Coil_Voltage)
                    vsbCHanInd = (int)VSB_CalibrationChannels.VAC_CH;// 8;
                else if (chanInd == MeasurementChannels.Coil_Current)
                    vsbCHanInd = (int)VSB_CalibrationChannels.IAC_CH;// 7;
                else if (chanInd == MeasurementChannels.Rectified_Voltage)
                    vsbCHanInd = (int)VSB_CalibrationChannels.VRECT_CH;// 4;
                else if (chanInd == MeasurementChannels.Rectified_Current)
                    vsbCHanInd = (int)VSB_CalibrationChannels.IRX_CH;// 5;
                else if (chanInd == MeasurementChannels.Coil_Voltage_VCTX)
                    vsbCHanInd = (int)VSB_CalibrationChannels.VCTX_CH;// 6;
                else if (chanInd == MeasurementChannels.AC_Current_DC_Mode_TPT_AskMag)
                    vsbCHanInd = (int)VSB_CalibrationChannels.TPT_AskCurrent;// 21;
                else
                    vsbCHanInd = (int)chanInd;
            }
            return vsbCHanInd;
        }

        /// <summary>
        /// Decodes a count through SystemData_Mpp_Calib and m_MemBank_MPP, using a bank selector
        /// bit from AppController.VSB_BoardRework. On an exception the raw count is returned.
        /// </summary>
        public double Get_Decoded_ADC_Value_MultiSlop_Calculation(int channelInd, int sampleValue, bool handleSignBit = true)
        {
            double iDecodedValue = sampleValue;
            try
            {
                int vsbCalChanInd = -1;
                byte calByte = 0;
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    // MPP_TPR takes bit 3 and other modes take bit 1. Example: rework 0b1010 gives
                    // 1 in both cases, while 0b0100 gives 0.
                    calByte = (byte)((AppController.VSB_BoardRework & 0b1000) >> 3);
                }
                else
                {
                    calByte = (byte)((AppController.VSB_BoardRework & 0b0010) >> 1);
                }

                // Relies on Convert_MeasurementChannelIndTo_VSBCalibChannelIndex; a -1 result is
                // passed on as an enum value.
                vsbCalChanInd = Convert_MeasurementChannelIndTo_VSBCalibChannelIndex((MeasurementChannels)channelInd);
                iDecodedValue = SystemData_Mpp_Calib.Decode_ADC_Count((VSB_CalibrationChannels)vsbCalChanInd, sampleValue, handleSignBit, m_MemBank_MPP, calByte);
            }
            catch (Exception E)
            {
                FWAppObj.FWHost?.WriteToDebugLogger(DebugModeType.STATUS, " GRLRTDataManager: Get_Decoded_ADC_Value_MultiSlop_Calculation() -" + E.ToString());
            }
            return iDecodedValue;
        }

        /// <summary>
        /// Coil current decode on the TPT_AskCurrent calibration channel. The raw count is returned
        /// when the call throws.
        /// </summary>
        public double Decode_CoilCurrent_BPP_TPT(int sampleValue, bool handleSignBit = true)
        {
            double iDecodedValue = sampleValue;
            try
            {
                iDecodedValue = SystemData_Mpp_Calib.Decode_ADC_CountToValue_CoilCurrent(VSB_CalibrationChannels.TPT_AskCurrent, sampleValue, handleSignBit, m_MemBank_MPP);
            }
            catch (Exception E)
            {
                FWAppObj.FWHost?.WriteToDebugLogger(DebugModeType.STATUS, " GRLRTDataManager: Get_Decoded_ADC_Value_MultiSlop_Calculation() -" + E.ToString());
            }
            return iDecodedValue;
        }

        /// <summary>
        /// Coil-voltage value-to-count conversion through the memory banks. The raw value is
        /// returned on an exception.
        /// </summary>
        public double Get_Decoded_Coil_voltage_PktoPk_Calculation(int channelInd, int sampleValue)
        {
            double iDecodedValue = sampleValue;
            try
            {
                int vsbCalChanInd = -1;
                vsbCalChanInd = Convert_MeasurementChannelIndTo_VSBCalibChannelIndex((MeasurementChannels)channelInd);
                iDecodedValue = SystemData_Mpp_Calib.Decode_ADC_ValueToCount_CoilVoltage((VSB_CalibrationChannels)vsbCalChanInd, sampleValue, m_MemBank_MPP);
            }
            catch (Exception E)
            {
                FWAppObj.FWHost?.WriteToDebugLogger(DebugModeType.STATUS, " GRLRTDataManager: Get_Decoded_ADC_Value_MultiSlop_Calculation() -" + E.ToString());
            }
            return iDecodedValue;
        }
        /// <summary>
        /// Like GetPkPkCrossOverTime, but with duration set a rising candidate is accepted only if
        /// every point from it up to startClockTick + duration stays above the threshold and keeps
        /// increasing. The confirmation window is measured from the search start, not from the
        /// candidate. Falling crossings ignore duration.
        /// </summary>
        private long GetSinusoidalPkPkCrossOverTime(int channelNumber, long startClockTick, long timeInterval, double thresholdValue, bool isRisingEdge, int duration = -1)
        {
            var dataChunks = GetDataChunkbyChannel(channelNumber);
            if (startClockTick == 0)
            {
                if (dataChunks.Count > 0)
                    startClockTick = dataChunks.First().TimeStamp;
            }
            if (timeInterval == 0)
            {
                if (dataChunks.Count > 0)
                    timeInterval = dataChunks.Last().TimeStamp - startClockTick;
            }
            long m_TicksPerSamples = GetTicksperSample(channelNumber);
            long triggerTime = 0;

            long sampleIterator = m_TicksPerSamples;
            double dLastSampleValue = GetPeaktoPeakVoltage(channelNumber, startClockTick, sampleIterator);
            bool duratioCrossOverCheckOK = false;
            for (long i = startClockTick + sampleIterator; i < startClockTick + timeInterval; i += sampleIterator)
            {
                double dValue = GetValueAtTime(channelNumber, i);

                // -1 disables the confirmation and gives the plain first-crossing search.
                if (duration != -1)
                {
                    if (isRisingEdge)
                    {
                        double dLastDurationSampleVal = dLastSampleValue;
                        if (thresholdValue < dValue && dLastSampleValue < dValue)
                        {
                            // Example: with a 10,000-tick duration and a 2424-tick period,
                            // candidates early in the window are checked against every later point
                            // up to the 10,000-tick mark.
                            for (long j = i; j < startClockTick + duration; j += sampleIterator)
                            {
                                double dDurationValue = GetValueAtTime(channelNumber, j);
                                if (thresholdValue < dDurationValue && dLastDurationSampleVal < dDurationValue)
                                {
                                    duratioCrossOverCheckOK = true;
                                }
                                else
                                {
                                    duratioCrossOverCheckOK = false;
                                    break;
                                }
                                dLastDurationSampleVal = dDurationValue;

                            }
                            if (duratioCrossOverCheckOK)
                                return i;
                        }
                    }
                    else
                    {
                        // Falling edges return at the first match without the duration check.
                        if (thresholdValue > dValue && dLastSampleValue > dValue)
                        {
                            return i;
                        }
                    }
                }
                else
                {
                    if (isRisingEdge)
                    {
                        if (thresholdValue < dValue && dLastSampleValue < dValue)
                        {
                            return i;
                        }
                    }
                    else
                    {
                        if (thresholdValue > dValue && dLastSampleValue > dValue)
                        {
                            return i;
                        }
                    }
                }
                dLastSampleValue = dValue;
            }

            return triggerTime;
        }

        #endregion

        #region->Private methods..
        /// <summary>
        /// Linear interpolation: previous + (next - previous) × (t - tPrev) / (tNext - tPrev).
        /// Equal sample times return the mean of the two values.
        /// </summary>
        private double GetInterpolatedValue(long newSampleTime, long previousSampleTime, long nextSampleTime, double previousSampleValue, double nextSampleValue)
        {
            if (nextSampleTime - previousSampleTime == 0)
            {
                // Guards against division by zero when both sample times are the same.
                return (previousSampleValue + nextSampleValue) / 2.0;
            }
            else
            {
                // Example: 2000 at tick 0 and 2100 at tick 10605, evaluated at 5302, gives a
                // factor of about 0.49996 and a value of about 2049.99.
                double factor = (newSampleTime - previousSampleTime) / (double)(nextSampleTime - previousSampleTime);
                double linearDifference = (nextSampleValue - previousSampleValue) * factor;
                double newSampleValue = previousSampleValue + linearDifference;
                return newSampleValue;
            }
        }

        /// <summary>
        /// Binary search for the chunk whose start is at or before the tick and whose successor
        /// starts after it. The search starts on one side of m_LastAccessedChunk, which makes
        /// repeated nearby lookups cheaper, and each hit updates that hint. Example: starts [0,
        /// 100, 200, 300] with tick 150 return 1. A midpoint of 0 returns 0 even if the tick is
        /// before the first chunk. Callers first confirm the tick is before the newest chunk.
        /// </summary>
        private int GetDataChunkIndex(int channelNumber, long chunkTickIndex)
        {
            List<RTDataChunk> dataChunk = GetDataChunkbyChannel(channelNumber);
            int iLowerInd = 0;
            int iUpperInd = dataChunk.Count;
            // The hint is shared across stores, so it is reset when it points past this store.
            if (m_LastAccessedChunk >= dataChunk.Count)
                m_LastAccessedChunk = 0;
            // The hint splits the range: ticks before the hinted chunk search below it, others
            // from it upward.
            if (chunkTickIndex < dataChunk[m_LastAccessedChunk].TimeStamp)
            {
                iUpperInd = m_LastAccessedChunk;

            }
            else
            {
                iLowerInd = m_LastAccessedChunk;
            }
            while (iLowerInd <= iUpperInd)
            {
                // Example: lower 0 and upper 4 give a midpoint of 2.
                int midInd = (iLowerInd + iUpperInd) / 2;
                if (midInd >= 1)
                {
                    // The tick lies between chunk mid-1 and chunk mid, so chunk mid-1 holds it.
                    if (chunkTickIndex < dataChunk[midInd].TimeStamp && !(chunkTickIndex < dataChunk[midInd - 1].TimeStamp))
                    {
                        midInd = midInd - 1;
                        m_LastAccessedChunk = midInd;
                        return midInd;
                    }
                    else
                    {
                        if (chunkTickIndex < dataChunk[midInd].TimeStamp)
                            iUpperInd = midInd - 1;
                        else
                            iLowerInd = midInd + 1;
                    }
                }
                else
                {
                    // A midpoint of 0 ends the search at chunk 0. The hint is updated only when
                    // the tick is not before that chunk.
                    if (!(chunkTickIndex < dataChunk[midInd].TimeStamp))
                        m_LastAccessedChunk = midInd;
                    return midInd;
                }
            }
            return -1;
        }

        /// <summary>
        /// Decodes a list one sample at a time, in the same order.
        /// </summary>
        public List<double> Decode12BitADCValue(int channel, List<UInt16> sampleValue)
        {
            List<double> lstDecodedVal = new List<double>();
            for (int i = 0; i < sampleValue.Count; i++)
            {
                lstDecodedVal.Add(Decode12BitADCValue(channel, sampleValue[i]));
            }
            return lstDecodedVal;
        }
        /// <summary>
        /// Converts a raw count to a calibrated value. MPP_TPR and MPP_TPT use the memory-bank
        /// decode, with MPP_TPR temperature channels divided by 100 in integers. Other modes use
        /// the piecewise segments in m_CalibrationData: (sample - offset) / (gradient × 1000),
        /// signed for coil channels and absolute for others. Uncalibrated temperature channels also
        /// divide by 100; any other uncalibrated channel gives 0.
        /// </summary>
        public double Decode12BitADCValue(int channel, int sampleValue)
        {
            double value = 0;
            // In MPP_TPR, temperatures bypass calibration: 2537 / 100 gives 25 because both
            // operands are int.
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
            {
                if (channel == (int)MeasurementChannels.Temperature_Pin40 || channel == (int)MeasurementChannels.Temperature_Pin42)
                    value = sampleValue / 100;
                else
                    value = Get_Decoded_ADC_Value_MultiSlop_Calculation(channel, sampleValue);
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
            {
                value = Get_Decoded_ADC_Value_MultiSlop_Calculation(channel, sampleValue);
            }
            else
            {
                // Channels loaded by ReadDefaultCalibration use the piecewise table.
                if (m_CalibrationData.ContainsKey((MeasurementChannels)channel))
                {
                    CalibrationData objCalicDate = m_CalibrationData[(MeasurementChannels)channel];
                    double dGradiantval1 = 0, offset1 = 0; double dVal = sampleValue;
                    // Uses the first segment whose dStartVal..dStopVal range holds the sample.
                    var GradientDetails = objCalicDate.Gradient.Where(x => dVal >= x.Value.dStartVal && dVal <= x.Value.dStopVal).ToList();
                    if (GradientDetails.Count > 0)
                    {
                        dGradiantval1 = GradientDetails[0].Value.Gradient * 1000;
                        offset1 = GradientDetails[0].Value.Offset;
                    }
                    // No segment matched: samples at or below the first range use the first
                    // segment, those at or above the last range use the last segment.
                    if (dGradiantval1 <= 0)
                    {
                        if (dVal <= objCalicDate.Gradient.First().Value.dStartVal)
                        {
                            dGradiantval1 = objCalicDate.Gradient.First().Value.Gradient * 1000;
                            offset1 = objCalicDate.Gradient.First().Value.Offset;
                        }
                        else if (dVal >= objCalicDate.Gradient.Last().Value.dStopVal)
                        {
                            dGradiantval1 = objCalicDate.Gradient.Last().Value.Gradient * 1000;
                            offset1 = objCalicDate.Gradient.Last().Value.Offset;
                        }
                    }
                    // Example with gradient 0.05 (50 after ×1000) and offset 2000: a coil sample
                    // of 1500 gives -10, while a rectified sample of 1500 gives 10.
                    if (channel == (int)MeasurementChannels.Coil_Current || channel == (int)MeasurementChannels.Coil_Voltage) dVal = (sampleValue - offset1);
                    else dVal = Math.Abs(sampleValue - offset1);
                    // Continuing the example, a sample of 2500 gives 500 / 50 = 10 on either kind
                    // of channel.
                    value = dVal / dGradiantval1;
                }
                else if (channel == (int)MeasurementChannels.Temperature_Pin40 || channel == (int)MeasurementChannels.Temperature_Pin42)
                {
                    // Integer division: 2537 becomes 25.
                    value = sampleValue / 100;
                }
            }
            return value;
        }

        /// <summary>
        /// Returns |(sample - ConstantOffset) / (AvgGradient × 1000)| for calibrated channels and 0
        /// for the rest.
        /// </summary>
        public double DecodeRectifiedVoltagecurrent(int channel, int sampleValue)
        {
            double value = 0;

            if (m_CalibrationData.ContainsKey((MeasurementChannels)channel))
            {
                double valueTemp = sampleValue - m_CalibrationData[(MeasurementChannels)channel].ConstantOffset;
                value = Math.Abs(valueTemp / (m_CalibrationData[(MeasurementChannels)channel].AvgGradient * 1000));
            }
            return value;
        }
        #endregion

        #region->Load Cal private methods..
        /// <summary>
        /// Creates an empty calibration dictionary before filling it, so a parse failure leaves
        /// whatever was added up to that point, and the failure is logged.
        /// </summary>
        private void LoadDefaultCalibration()
        {
            try
            {
                m_CalibrationData = new Dictionary<MeasurementChannels, CalibrationData>();
                ReadDefaultCalibration();
            }
            catch (Exception E)
            {
                FWAppObj.FWHost?.WriteToDebugLogger(DebugModeType.STATUS, " GRLRTDataManager: LoadDefaultCalibration() -" + E.ToString());
            }
        }
        /// <summary>
        /// Parses the built-in table. '$' separates channels and ',' separates "a - b" pairs. Each
        /// pair and its successor form one segment with gradient (b2 - b1) / (a2 - a1) and offset
        /// b1 - gradient × a1, keyed by a1. Example: pairs (0, 100) and (10, 120) give gradient 2
        /// and offset 100. Calling it again on a filled dictionary adds segments to channels
        /// already present.
        /// </summary>
        public void ReadDefaultCalibration()
        {
            String text = "$0 - 2038, 2498 - 2150, 4999 - 2262, 7497 - 2374, 9998 - 2486, 12497 - 2598, 14996 - 2712, 17497 - 2820, 19997 - 2933, 24996 - 3157$ 0 - 2051, 250 - 2194, 500 - 2337, 750 - 2480, 1000 - 2623, 1250 - 2766, 1500 - 2909, 2000 - 3195, 2500 - 3481, 3000 - 3768$ 0 - 0, 2498 - 741, 4999 - 1482, 7497 - 2226, 9998 - 2969, 12497 - 3712, 14996 - 4454, 17497 - 5168, 19997 - 5910, 24997 - 7395$ 0 - 358, 248 - 808, 499 - 1263, 749 - 1715, 999 - 2169, 1248 - 2622, 1499 - 3077, 1998 - 3983, 2498 - 4891, 3000 - 5795";

            // The leading '$' makes the first piece empty. It is skipped, so piece i lands on enum
            // value i - 1 and the four lists fill channel values 0 to 3.
            String[] chan_data = text.Split('$');
            List<Tuple<int, int>> calibinfo = new List<Tuple<int, int>>();
            for (int i = 0; i < chan_data.Length; i++)
            {
                calibinfo = new List<Tuple<int, int>>();

                // Empty pieces are skipped, but the index still advances, which keeps the channel
                // numbering fixed.
                if (chan_data[i] != "")
                {
                    String[] num = chan_data[i].Split(',');
                    for (int j = 0; j < num.Length; j++)
                    {
                        if (num[j] != "")
                        {
                            String[] paired = num[j].Split('-');
                            // Convert.ToInt32 accepts the spaces around each number.
                            if (paired.Length > 1)
                            {
                                calibinfo.Add(new Tuple<int, int>(Convert.ToInt32(paired[0]), Convert.ToInt32(paired[1])));

                            }
                        }
                    }

                    // n pairs produce n - 1 segments; a channel with a single pair gets no entry
                    // at all.
                    for (int k = 0; k < calibinfo.Count - 1; k++)
                    {
                        int iSample1 = calibinfo[k].Item1;
                        int iSample2 = calibinfo[k + 1].Item1;
                        double iDAC1 = calibinfo[k].Item2;
                        double iDAC2 = calibinfo[k + 1].Item2;

                        // Example: (2498, 2150) following (0, 2038) gives 112 / 2498, about
                        // 0.0448.
                        double dgradiant = ((double)(iDAC2 - iDAC1) / (iSample2 - iSample1));
                        double dConstOffset = ((double)(iDAC1) - dgradiant * iSample1);
                        // The same channel index later in the loop adds to its existing segment
                        // table.
                        if (m_CalibrationData.ContainsKey((MeasurementChannels)(i - 1)))
                            m_CalibrationData[(MeasurementChannels)(i - 1)].Gradient.Add(iSample1, new Gradientinfo(dgradiant, iDAC1, iDAC2, dConstOffset));
                        else
                        {
                            CalibrationData notificationStatus = new CalibrationData((MeasurementChannels)(i - 1), 0);
                            notificationStatus.Gradient.Add(iSample1, new Gradientinfo(dgradiant, iDAC1, iDAC2, dConstOffset));
                            m_CalibrationData.Add((MeasurementChannels)(i - 1), notificationStatus);
                        }
                    }
                }

            }
        }


        #endregion

        #region->LOGData events..
        /// <summary>
        /// Writes every logged chunk to a time-stamped CSV in tick order. Each channel becomes one
        /// line with the tick, the valid count, the channel, the sample count and the samples, and
        /// the per-channel sample totals follow. Logged CC-line packets have no chunk and are
        /// skipped. Errors are logged.
        /// </summary>
        public void LogRTData()
        {
            try
            {
                // Slashes, colons and spaces in the local date text are replaced so it can be used
                // in a file name.
                string t = System.DateTime.Now.ToString();
                t = t.Replace("/", "_");
                t = t.Replace(":", "_");
                t = t.Replace(" ", "_");
                // false overwrites an existing file of the same name.
                m_DebugLog = new StreamWriter(FWAppObj.FWHost.AppDataFolder + "LogFiles\\RTDebug" + t + ".csv", false);
                String line = "";
                if (m_DebugData != null)
                {
                    foreach (long clocktick in m_DebugData.Keys)
                    {
                        DebugData data = m_DebugData[clocktick];
                        if (data.m_DataChunk != null)
                        {
                            RTDataChunk chunk = data.m_DataChunk;

                            // This local shadows the class field of the same name.
                            int validSampleCount = chunk.ValidSampleCount;
                            foreach (int key in chunk.ChannelInfo.Keys)
                            {
                                line = "";
                                line = line + clocktick.ToString() + ",";
                                line = line + validSampleCount.ToString() + ",";
                                int count = chunk.ChannelInfo[key].Data.Count;
                                line = line + "CH" + key.ToString() + "," + count.ToString() + ",";

                                // Each sample is written with a leading and a trailing comma, so
                                // the line contains empty cells between values.
                                for (int i = 0; i < count; i++)
                                {
                                    line = line + "," + chunk.ChannelInfo[key].Data[i].ToString() + ",";
                                }
                                m_DebugLog.WriteLine(line);
                            }
                        }
                    }
                    line = "";
                    // Totals cover only chunks closed while logging was on.
                    foreach (int chid in m_ChannelSampleCount.Keys)
                    {
                        m_DebugLog.WriteLine("Channel " + chid.ToString() + ",Sample Count " + m_ChannelSampleCount[chid].ToString());
                    }

                    m_DebugLog.Close();
                }
            }
            catch (Exception E)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - LogRTData(): " + E);
            }

        }


        /// <summary>
        /// Appends every static raw buffer as one comma-separated line into a time-stamped CSV in a
        /// single write. Errors are not caught here.
        /// </summary>
        public void LogRawData()
        {
            String t = System.DateTime.Now.ToString();
            t = t.Replace("/", "_");
            t = t.Replace(":", "_");
            t = t.Replace(" ", "_");
            m_DebugLog = new StreamWriter(FWAppObj.FWHost.AppDataFolder + "LogFiles\\RawDataLog" + t + ".csv", true);
            String line = "";

            // DebugData.m_RawData is shared by all instances and is not cleared after writing.
            foreach (List<byte> rawData in DebugData.m_RawData)
            {
                line += string.Join<Byte>(",", rawData);
                line += Environment.NewLine;
            }
            m_DebugLog.WriteLine(line);
            m_DebugLog.Close();


        }

        /// <summary>
        /// Estimates ticks per sample for a channel as the span from the first to the last chunk
        /// start divided by the samples counted in chunks 0 to LastChunkIndex - 2. Example:
        /// 10,000,000 ticks over 4000 samples gives 2500. Exceptions are logged and return 0.
        /// </summary>
        private double ComputeSampleRateTicksForChannel(int LastChunkIndex, int channel)
        {
            double m_ClkTickTimePerSample = 0;
            try
            {
                List<RTDataChunk> dataChunk = GetDataChunkbyChannel(channel);
                int isampleCount = 0;
                // All except last chunk are completely valid
                for (int i = 0; i < LastChunkIndex - 1; i++)
                {
                    // Samples are counted only for channels in the configured set, and every
                    // counted chunk must contain the channel.
                    RTDataChunk data = dataChunk[i];
                    if (m_DictBrivatraWmfSignalData.ContainsKey(channel))
                    {
                        RTChannelData rtChdata = data.ChannelInfo[channel];
                        isampleCount += rtChdata.Data.Count;
                    }
                }
                double StartTime = dataChunk.First().TimeStamp;
                double StopTime = dataChunk.Last().TimeStamp;
                // With no samples counted, this divides a double by 0 and gives infinity or NaN.
                m_ClkTickTimePerSample = (StopTime - StartTime) / isampleCount;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Sample rate: " + m_ClkTickTimePerSample.ToString("##.#####") + "StartTime :" + StartTime.ToString("#0.#####") + "stopTime: " + StopTime.ToString("#0.####") + "channel No:" + channel.ToString() + "last chunk Index :" + LastChunkIndex.ToString());
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - ComputeSampleRateTicksForChannel(): " + E);
            }
            return m_ClkTickTimePerSample;
        }

        /// <summary>
        /// Writes the chunk log and the raw-byte log, but only while coil or rect logging is on.
        /// </summary>
        public void TransferDataToFile(MeasurementChannels chToSave = MeasurementChannels.NONE)
        {
            try
            {
                if (m_LogEnabled_Coil || m_LogEnabled_Rect)
                {
                    LogRTData();
                    LogRawData();
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - TransferDataToFile(): " + E);
            }
        }
        #endregion
        /// <summary>
        /// Serializes the coil, rect and temperature stores of the host's RTDataManager into JSON
        /// files under Report\UnitTestFiles\TestName, creating the folders as needed. Empty stores
        /// are skipped.
        /// </summary>
        public void RTdataChunksToJsonFile(string TestName)
        {
            try
            {
                string Reportdir = FWAppObj.FWHost.AppDataFolder + "Report\\UnitTestFiles\\";
                if (!Directory.Exists(Reportdir))
                    Directory.CreateDirectory(Reportdir);
                string tcdir = Reportdir + TestName + "\\";
                if (!Directory.Exists(tcdir))
                    Directory.CreateDirectory(tcdir);
                // Reads the stores through FWAppObj.FWHost.RTDataManager, so the output reflects
                // the host's instance.
                if (FWAppObj.FWHost.RTDataManager.RTDataStore_Rect?.Count > 0)
                {
                    var lstdecodedValue = GetDecodedValuesforcompletechunk(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect);
                    File.WriteAllText(tcdir + "RTDRectChunk.json", JsonConvert.SerializeObject(lstdecodedValue));
                }
                if (FWAppObj.FWHost.RTDataManager.RTDataStore_Coil?.Count > 0)
                {
                    var lstdecodedValue = GetDecodedValuesforcompletechunk(FWAppObj.FWHost.RTDataManager.RTDataStore_Coil);
                    File.WriteAllText(tcdir + "RTDCoilChunk.json", JsonConvert.SerializeObject(lstdecodedValue));
                }
                if (FWAppObj.FWHost.RTDataManager.RTDataStore_Temp?.Count > 0)
                {
                    var lstdecodedValue = GetDecodedValuesforcompletechunk(FWAppObj.FWHost.RTDataManager.RTDataStore_Temp);
                    File.WriteAllText(tcdir + "RTDTempChunk.json", JsonConvert.SerializeObject(lstdecodedValue));
                }
            }
            catch (Exception E)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - dataToJsonFile(): " + E);
            }
        }
        #region-> Conversion methods..
        /// <summary>
        /// Truncates toward zero: 1.5 µs becomes 150 ticks, and anything below 10 ns becomes 0,
        /// which many queries treat as "use the default".
        /// </summary>
        public long GetTicksForTime(double timeInSeconds)
        {
            long ticks = 0;
            ticks = (long)(timeInSeconds / m_ClkTickTimeSec);
            return ticks;
        }
        /// <summary>
        /// Ticks × 1e-8 s, e.g. 100,000,000 ticks is 1.0 s.
        /// </summary>
        public double GetTimeForTicks(long ticks)
        {
            double value = 0;
            value = ticks * m_ClkTickTimeSec;
            return value;
        }

        #region-> Channel Mapping method
        /// <summary>
        /// Fills the four raw-id mappings used by the C3_TPR decoders: ids 0 and 1 on the coil
        /// stream and ids 0 and 1 on the rectified stream.
        /// </summary>
        private void UpdateChannelInd()
        {
            //3C Chanel Mapping
            ChannelsMapping.Add(new Tuple<int, bool, MeasurementChannels>(0, false, MeasurementChannels.Coil_Voltage));
            ChannelsMapping.Add(new Tuple<int, bool, MeasurementChannels>(1, false, MeasurementChannels.Coil_Current));
            ChannelsMapping.Add(new Tuple<int, bool, MeasurementChannels>(0, true, MeasurementChannels.Rectified_Voltage));
            ChannelsMapping.Add(new Tuple<int, bool, MeasurementChannels>(1, true, MeasurementChannels.Rectified_Current));
        }

        /// <summary>
        /// Finds the mapping for a raw id on the chosen stream. The last match wins and NONE means
        /// no match, which the decoders log as an invalid channel.
        /// </summary>
        public MeasurementChannels GetMappedChannel(int chnlID, bool IsrectifedVolt)
        {
            MeasurementChannels measurementChanl = MeasurementChannels.NONE;
            for (int i = 0; i < ChannelsMapping.Count; i++)
            {
                // The raw id must match, and the stream flag must match too, so id 0 gives
                // Coil_Voltage on the coil stream and Rectified_Voltage on the rectified stream.
                if (ChannelsMapping[i].Item1 == chnlID)
                {
                    if (ChannelsMapping[i].Item2 == IsrectifedVolt)
                        measurementChanl = ChannelsMapping[i].Item3;
                }
            }
            return measurementChanl;
        }

        /// <summary>
        /// An 8-byte group is a timestamp only if the high nibble of each odd byte is 0xF. Fewer
        /// than 8 bytes always fail.
        /// </summary>
        public Boolean VerifyTimestamp(List<byte> Timestampbytes)
        {
            Boolean IsValidTimestamp = false;
            if (Timestampbytes.Count >= 8)
            {
                // Example: 01 F0 00 F0 02 F0 00 F0 passes because bytes 1, 3, 5 and 7 all start
                // with F.
                if ((((Timestampbytes[1] >> 4) & 0x0f) == 0xf) && (((Timestampbytes[3] >> 4) & 0x0f) == 0xf) && (((Timestampbytes[5] >> 4) & 0x0f) == 0xf) && (((Timestampbytes[7] >> 4) & 0x0f) == 0xf))
                {
                    IsValidTimestamp = true;
                }
            }
            return IsValidTimestamp;
        }
        /// <summary>
        /// Builds a 48-bit tick from two 24-bit halves. In each 4-byte half, byte 0 gives bits 0–7,
        /// the low nibble of byte 1 gives bits 8–11, byte 2 gives bits 12–19 and the low nibble of
        /// byte 3 gives bits 20–23. The second half is shifted up 24 bits. Arrays of 8 bytes or
        /// fewer give 0.
        /// </summary>
        public long GetTimestamp(int startindex, byte[] Chbytes)
        {
            long Timestamp = 0;
            if (Chbytes.Length > 8)
            {
                int bytecnt = startindex;
                // The F nibbles that VerifyTimestamp checks are masked out here.
                long sTime1 = ((Chbytes[bytecnt + 3] & 0xf) << 20) | (Chbytes[bytecnt + 2] << 12) | ((Chbytes[bytecnt + 1] & 0xf) << 8) | Chbytes[bytecnt];
                long sTime2 = ((Chbytes[bytecnt + 7] & 0xf) << 20) | (Chbytes[bytecnt + 6] << 12) | ((Chbytes[bytecnt + 5] & 0xf) << 8) | Chbytes[bytecnt + 4];
                // Example: halves decoding to 1 and 2 give (2 << 24) | 1 = 33,554,433 ticks.
                Timestamp = (sTime2 << 24) | sTime1;
            }
            return Timestamp;
        }
        #endregion

        /// <summary>
        /// Picks the store by channel enum range: coil, rectified or temperature. Any other channel
        /// gets a new empty list, so queries on it find nothing.
        /// </summary>
        private List<RTDataChunk> GetDataChunkbyChannel(int iChannel)
        {
            if (iChannel >= (int)MeasurementChannels.Coil_Voltage && iChannel <= (int)MeasurementChannels.Coil_Current) return m_AdcDataStore_coil;
            else if (iChannel >= (int)MeasurementChannels.Rectified_Voltage && iChannel <= (int)MeasurementChannels.Rectified_Current) return m_AdcDataStore_Rect;
            else if (iChannel >= (int)MeasurementChannels.Temperature_Pin40 && iChannel <= (int)MeasurementChannels.Temperature_Pin42)
                return m_AdcDataStore_Temp;
            else
                return new List<RTDataChunk>();
        }
        /// <summary>
        /// Newest chunk timestamp for the channel's group. Temperature follows the rectified stream
        /// because its chunks are built from rectified timestamps; unknown channels get -1.
        /// </summary>
        private long GetCurrentADCread(int iChannel)
        {
            if (iChannel >= (int)MeasurementChannels.Coil_Voltage && iChannel <= (int)MeasurementChannels.Coil_Current) return m_LastADCTimeStamp_coil;
            else if (iChannel >= (int)MeasurementChannels.Rectified_Voltage && iChannel <= (int)MeasurementChannels.Rectified_Current) return m_LastADCTimeStamp_rect;
            else if (iChannel >= (int)MeasurementChannels.Temperature_Pin40 && iChannel <= (int)MeasurementChannels.Temperature_Pin42)
                return m_LastADCTimeStamp_rect; //Temp is decoded based on Rect data flow
            else return -1;
        }
        /// <summary>
        /// Temperature uses the rectified rate here, matching the rate its chunks are built at. An
        /// unknown channel returns -1.
        /// </summary>
        private long GetTicksperSample(int iChannel)
        {
            if (iChannel == (int)MeasurementChannels.Coil_Current || iChannel == (int)MeasurementChannels.Coil_Voltage) return (long)(Tickspersample_Coil * (Subsample_Coil + 1));
            else if ((iChannel == (int)MeasurementChannels.Rectified_Voltage) || (iChannel == (int)MeasurementChannels.Rectified_Current)) return (long)(Tickspersample_Rect * (Subsample_Rect + 1));
            else if ((iChannel == (int)MeasurementChannels.Temperature_Pin40) || (iChannel == (int)MeasurementChannels.Temperature_Pin42)) return (long)(Tickspersample_Rect * (Subsample_Rect + 1));
            else return -1;
        }
        /// <summary>
        /// Scales a raw temperature by 0.01 and keeps the running maximum. The timestamp moves to
        /// this chunk whenever the reading ties or raises the maximum.
        /// </summary>
        private void GetMaxTemp(ushort imaxvalue, RTDataChunk rTData)
        {
            bool Isvalidvalue = false;
            if (EnableTempMaxValue)
            {
                // Example: 2537 becomes 25.37.
                double imaxTemp = imaxvalue * 0.01;
                MaxTemperatureValue = Math.Max(MaxTemperatureValue, imaxTemp);
                // Equality after Math.Max means this reading is the current maximum, ties
                // included, so the later chunk's timestamp wins.
                if (MaxTemperatureValue == imaxTemp)
                {
                    MaxTemperatureValueTimeStamp = rTData.TimeStamp;
                }
            }

        }

        /// <summary>
        /// Copies each chunk's timestamp, converted to seconds by dividing by 1e8, plus its tick
        /// rate, valid count and raw Data lists into serializable objects. Values are raw counts,
        /// not calibrated values.
        /// </summary>
        private List<DecodedDataChunk> GetDecodedValuesforcompletechunk(List<RTDataChunk> rTDataChunk)
        {
            List<DecodedDataChunk> lstdecodedValue = new List<DecodedDataChunk>();
            DecodedDataChunk decodedValue = null;
            for (int i = 0; i < rTDataChunk.Count; i++)
            {
                RTDataChunk rtdata = rTDataChunk[i];
                // Ticks become seconds, e.g. 150,000,000 becomes 1.5.
                decodedValue = new DecodedDataChunk(rtdata.TimeStamp / 100000000.0, rtdata.TicksPerSample, rtdata.ValidSampleCount);
                foreach (KeyValuePair<int, RTChannelData> channelData in rtdata.ChannelInfo)
                {
                    // The same Data list instance is added, not a copy, so later changes to the
                    // chunk show up here.
                    decodedValue.Channeldata.Add(channelData.Key, channelData.Value.Data);
                }
                lstdecodedValue.Add(decodedValue);
            }
            return lstdecodedValue;
        }

        /// <summary>
        /// Rebuilds chunks from the serialized form. Seconds are multiplied by 1e8 and cast to
        /// long, which truncates rather than rounds.
        /// </summary>
        public List<RTDataChunk> GetRTDataChunkFromDecodedObj(List<DecodedDataChunk> decodedDatas)
        {
            List<RTDataChunk> lstdecodedValue = new List<RTDataChunk>();
            RTDataChunk decodedValue = null;
            for (int i = 0; i < decodedDatas.Count; i++)
            {
                // Example: 1.5 s becomes 150,000,000 ticks.
                decodedValue = new RTDataChunk((long)(decodedDatas[i].TimeStamp * 100000000), decodedDatas[i].TicksPerSample, decodedDatas[i].ValidSampleCount);
                foreach (KeyValuePair<int, List<UInt16>> channelData in decodedDatas[i].Channeldata)
                {
                    RTChannelData rTChannelData = new RTChannelData(channelData.Value);
                    decodedValue.ChannelInfo.Add(channelData.Key, rTChannelData);
                }
                lstdecodedValue.Add(decodedValue);
            }
            return lstdecodedValue;
        }
        #endregion
    }
}
