using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppFrameWork;
using LordeLix;
using WelriNo;

namespace TelroTra
{
    /// <summary>
    /// The streaming engine: one task per tester DMA channel reads chunks through CommonAPILib and
    /// hands them on. DMA0 (Qi packets and firmware messages) goes to QIStreamerData and its
    /// decoder, DMA1 (coil ADC) and DMA2 (rectified ADC) to the RT data manager, DMA3 temperature
    /// data to the RT data manager and DMA3 FSK eye data to the signal file.
    /// </summary>
    public class DataStreamService
    {
        private static DataStreamService m_DataStreamService = null;
        private static readonly object m_InstanceLock = new object();

        public static bool m_EnableDMA3 = false;
        public static bool m_LogRawDmaData = false;
        public static bool ForceStopStreamerExerciser = false;
        /// <summary>DMA buffer size in bytes.</summary>
        public static int BufferSize = 62 * 1024;
        /// <summary>Idle time between two reads of a channel that returned no data.</summary>
        public static int PollInterval_mS = 5;

        public QIAPIEngine m_objTester = null;
        public QIStreamerData m_objStreamerData = null;
        public ADC_Configuration m_AdcChnConfig = null;
        public bool IsConfigTemperatureDatatoFW = false;

        public Task Dma0Task = null;
        public Task Dma1Task = null;
        public Task Dma2Task = null;
        public Task Dma3Task = null;

        private CancellationTokenSource m_StopSource = null;
        private string m_SignalFilePath = "";
        private readonly object m_SignalFileLock = new object();

        /// <summary>Decoded Qi packets of the capture.</summary>
        public List<QIMsg> QiMsgList
        {
            get { return FWAppObj.FWHost.PacketDataManager.QImsgList ?? new List<QIMsg>(); }
        }

        /// <summary>Decoded firmware assertion messages of the capture.</summary>
        public List<AssersionMsg> FWAserMsgList
        {
            get { return FWAppObj.FWHost.PacketDataManager.FWAssersionList ?? new List<AssersionMsg>(); }
        }

        /// <summary>Decoded authentication messages of the capture.</summary>
        public List<AuthMsg> AuthMsgList
        {
            get { return FWAppObj.FWHost.PacketDataManager.AuthenticationMsgs ?? new List<AuthMsg>(); }
        }

        /// <summary>Every decoded message of the capture, in order.</summary>
        public List<iMsg> AllQImsgs
        {
            get { return FWAppObj.FWHost.PacketDataManager.MsgList ?? new List<iMsg>(); }
        }

        public List<QIPhaseControl> qIPhaseDetectlist
        {
            get { return FWAppObj.FWHost.PacketDataManager.QIPhaseList ?? new List<QIPhaseControl>(); }
        }

        private DataStreamService()
        {
            m_objTester = QIAPIEngine.GetQIAPIEngine(false);
            m_objStreamerData = new QIStreamerData();
        }

        public static DataStreamService getDatastreamerServiceObj(bool isNewObjReq = false)
        {
            lock (m_InstanceLock)
            {
                if (m_DataStreamService == null || isNewObjReq)
                    m_DataStreamService = new DataStreamService();
                return m_DataStreamService;
            }
        }

        /// <summary>Starts the ADC streaming of the configured channels (m_AdcChnConfig).</summary>
        public void InitDataStreamService()
        {
            List<MeasurementChannels> channels = m_AdcChnConfig?.GetAllChannels() ?? new List<MeasurementChannels>();
            StartStreamer("", channels, 0, false);
        }

        /// <summary>
        /// Starts the DMA tasks: DMA0 always, DMA1 and DMA2 when ADC channels are asked for, DMA3
        /// when enabled or when temperature data is wanted.
        /// </summary>
        public void StartStreamer(string testName, List<MeasurementChannels> adcChannels, int subSample, bool isTempSensorEnable, bool isSignalCapture = false)
        {
            StopStreamer(0, false, false, testName);
            m_StopSource = new CancellationTokenSource();
            CancellationToken token = m_StopSource.Token;
            m_SignalFilePath = FWAppObj.FWHost.DirSignalPath + "SignalFile.log";
            if (m_EnableDMA3)
                lock (m_SignalFileLock)
                    if (File.Exists(m_SignalFilePath)) File.Delete(m_SignalFilePath);

            Dma0Task = Task.Factory.StartNew(() => PumpChannel(DMAList.DMA0_QiPacketStream, token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            if (adcChannels != null && adcChannels.Count > 0)
            {
                Dma1Task = Task.Factory.StartNew(() => PumpChannel(DMAList.DMA1_AC_ADC, token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                Dma2Task = Task.Factory.StartNew(() => PumpChannel(DMAList.DMA2_DC_ADC, token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
            if (m_EnableDMA3 || isTempSensorEnable || IsConfigTemperatureDatatoFW)
                Dma3Task = Task.Factory.StartNew(() => PumpDma3(token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Stops the DMA tasks after the given delay (so the last chunks still arrive), then
        /// decodes what is left in the packet stream and writes the packets still pending to the packet files.
        /// </summary>
        public void StopStreamer(int delay_mS, bool isDetachHandled, bool singleDmaStop, string testCasename)
        {
            if (m_StopSource == null)
                return;
            if (delay_mS > 0)
                Thread.Sleep(delay_mS);
            m_StopSource.Cancel();
            try
            {
                Task[] tasks = new[] { Dma0Task, Dma1Task, Dma2Task, Dma3Task }.Where(t => t != null).ToArray();
                Task.WaitAll(tasks, 5000);
            }
            catch (AggregateException ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DataStreamService : StopStreamer() " + ex.InnerException);
            }
            Dma0Task = Dma1Task = Dma2Task = Dma3Task = null;
            m_StopSource = null;
            if (m_objStreamerData.m_bEnDecode)
                m_objStreamerData.DecodeQIData();
            m_objStreamerData.WriteRawBytesToFile();
        }

        /// <summary>Reads the DMA3 control data once: temperatures and, when asked, the eye data.</summary>
        public void DMA3ControlDataRead(bool readEyeData, bool readTemperature)
        {
            if (readTemperature)
                ReadTemperatureChunk();
            if (readEyeData)
                ReadEyeChunk();
        }

        private void PumpChannel(DMAList channel, CancellationToken token)
        {
            while (!token.IsCancellationRequested && !ForceStopStreamerExerciser)
            {
                if (EthernetEngine.EthernetCommunication.IsForcestopeventcalled)
                    break;
                byte[] chunk = m_objTester.m_CommonAPIcontroller.ReadDMAData(channel, "");
                int count = chunk[0] | (chunk[1] << 8);
                if (count == 0)
                {
                    Thread.Sleep(PollInterval_mS);
                    continue;
                }
                if (m_LogRawDmaData)
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Technical, "DMA " + channel + " : " + count + " bytes");
                switch (channel)
                {
                    case DMAList.DMA0_QiPacketStream:
                        m_objStreamerData.AddCClineRawData(chunk);
                        if (m_objStreamerData.m_bEnDecode)
                            m_objStreamerData.DecodeQIData();
                        break;
                    case DMAList.DMA1_AC_ADC:
                        FWAppObj.FWHost.RTDataManager.AddRawADCData(count, DataOf(chunk, count));
                        break;
                    case DMAList.DMA2_DC_ADC:
                        FWAppObj.FWHost.RTDataManager.AddDCRawADCData(count, DataOf(chunk, count));
                        break;
                }
            }
        }

        private void PumpDma3(CancellationToken token)
        {
            while (!token.IsCancellationRequested && !ForceStopStreamerExerciser)
            {
                bool hadData = ReadTemperatureChunk();
                if (m_EnableDMA3)
                    hadData |= ReadEyeChunk();
                if (!hadData)
                    Thread.Sleep(PollInterval_mS);
            }
        }

        /// <summary>
        /// Temperature chunk (DMA3_USB_Power): 16-bit LE words; bit 15 clear = coil sensor, set =
        /// ambient sensor.
        /// </summary>
        private bool ReadTemperatureChunk()
        {
            byte[] chunk = m_objTester.m_CommonAPIcontroller.ReadDMAData(DMAList.DMA3_USB_Power, "");
            int count = chunk[0] | (chunk[1] << 8);
            if (count == 0)
                return false;
            List<byte> coil = new List<byte>();
            List<byte> ambient = new List<byte>();
            for (int i = 12; i + 1 < 12 + count && i + 1 < chunk.Length; i += 2)
            {
                if ((chunk[i + 1] & 0x80) == 0) { coil.Add(chunk[i]); coil.Add(chunk[i + 1]); }
                else { ambient.Add(chunk[i]); ambient.Add((byte)(chunk[i + 1] & 0x7F)); }
            }
            if (coil.Count > 0) FWAppObj.FWHost.RTDataManager.AddTempRawData1(coil.Count, coil.ToArray());
            if (ambient.Count > 0) FWAppObj.FWHost.RTDataManager.AddTempRawData2(ambient.Count, ambient.ToArray());
            return true;
        }

        /// <summary>FSK eye chunk (DMA3_FREQ): its data bytes are appended to the signal file.</summary>
        private bool ReadEyeChunk()
        {
            byte[] chunk = m_objTester.m_CommonAPIcontroller.ReadDMAData(DMAList.DMA3_FREQ, "");
            int count = chunk[0] | (chunk[1] << 8);
            if (count == 0)
                return false;
            lock (m_SignalFileLock)
            {
                if (string.IsNullOrEmpty(m_SignalFilePath))
                    m_SignalFilePath = FWAppObj.FWHost.DirSignalPath + "SignalFile.log";
                using (FileStream file = new FileStream(m_SignalFilePath, FileMode.Append, FileAccess.Write))
                    file.Write(chunk, 12, Math.Min(count, chunk.Length - 12));
            }
            return true;
        }

        private static byte[] DataOf(byte[] chunk, int count)
        {
            count = Math.Min(count, chunk.Length - 12);
            byte[] data = new byte[count];
            Buffer.BlockCopy(chunk, 12, data, 0, count);
            return data;
        }

        #region FSK eye data

        /// <summary>
        /// Eye records of the signal file. A record is the timestamp (8 bytes LE, ticks), the number
        /// of FSK cycles n (2 bytes LE), then n cycle lengths in samples (4 bytes LE each) and n
        /// coil voltages (2 bytes LE each).
        /// </summary>
        public List<FSKEyeData> FormatFSKEyeData(string signalFilePath)
        {
            List<FSKEyeData> records = new List<FSKEyeData>();
            byte[] raw;
            lock (m_SignalFileLock)
            {
                if (string.IsNullOrEmpty(signalFilePath) || !File.Exists(signalFilePath))
                    return records;
                raw = File.ReadAllBytes(signalFilePath);
            }
            int offset = 0;
            while (offset + 10 <= raw.Length)
            {
                long ticks = BitConverter.ToInt64(raw, offset);
                int n = BitConverter.ToUInt16(raw, offset + 8);
                offset += 10;
                if (offset + n * 6 > raw.Length)
                    break;
                FSKEyeData eye = new FSKEyeData();
                eye.timeticks = ticks;
                eye.dtimestamp = ticks * QImessageDecodeEngine.TimeStampMultiplier;
                for (int i = 0; i < n; i++)
                {
                    uint samples = BitConverter.ToUInt32(raw, offset + i * 4);
                    eye.dataList.Add(samples);
                    eye.Timeperiods.Add(samples * eye.sampleinterval_ns);
                }
                offset += n * 4;
                for (int i = 0; i < n; i++)
                    eye.CoilVoltage.Add(BitConverter.ToInt16(raw, offset + i * 2));
                offset += n * 2;
                if (eye.Timeperiods.Count > 0)
                {
                    eye.MinTimeperiod = eye.Timeperiods.Min();
                    eye.MaxTimeperiod = eye.Timeperiods.Max();
                    eye.FSKCycleMode = eye.Timeperiods.GroupBy(t => t).OrderByDescending(g => g.Count()).First().Key;
                }
                records.Add(eye);
            }
            return records;
        }

        /// <summary>Eye records of the current capture.</summary>
        public List<FSKEyeData> FormatFSKEyeData()
        {
            return FormatFSKEyeData(string.IsNullOrEmpty(m_SignalFilePath) ? FWAppObj.FWHost.DirSignalPath + "SignalFile.log" : m_SignalFilePath);
        }

        /// <summary>Eye records between two times (s); firstInWindow is the first of them.</summary>
        public List<FSKEyeData> FormatFSKEyeData(double startTime, double endTime, out FSKEyeData firstInWindow)
        {
            List<FSKEyeData> window = FormatFSKEyeData().FindAll(x => x.dtimestamp >= startTime && x.dtimestamp <= endTime);
            firstInWindow = window.Count > 0 ? window[0] : new FSKEyeData();
            return window;
        }

        /// <summary>
        /// Eye records of a signal file from a time (s) on; measurements holds all their cycles
        /// together (null when there are none).
        /// </summary>
        public List<FSKEyeData> FormatFSKEyeData(double startTime, string signalFilePath, out FSKEyeData measurements)
        {
            List<FSKEyeData> records = FormatFSKEyeData(signalFilePath).FindAll(x => x.dtimestamp >= startTime);
            measurements = null;
            foreach (FSKEyeData eye in records)
            {
                if (measurements == null)
                {
                    measurements = new FSKEyeData();
                    measurements.timeticks = eye.timeticks;
                    measurements.dtimestamp = eye.dtimestamp;
                }
                measurements.dataList.AddRange(eye.dataList);
                measurements.Timeperiods.AddRange(eye.Timeperiods);
                measurements.CoilVoltage.AddRange(eye.CoilVoltage);
            }
            if (measurements != null && measurements.Timeperiods.Count > 0)
            {
                measurements.MinTimeperiod = measurements.Timeperiods.Min();
                measurements.MaxTimeperiod = measurements.Timeperiods.Max();
                measurements.FSKCycleMode = measurements.Timeperiods.GroupBy(t => t).OrderByDescending(g => g.Count()).First().Key;
            }
            return records;
        }

        /// <summary>
        /// Eye records of MPP packets: for every (window start, packet start, packet stop, type)
        /// the records from the window start to the packet stop, tagged with the packet type.
        /// Without windows, every record of the file.
        /// </summary>
        public List<FSKEyeData> FormatFSKEyeDataMPP(string signalFilePath, List<(double, double, double, MsgType)> packetWindows)
        {
            List<FSKEyeData> records = string.IsNullOrEmpty(signalFilePath) ? FormatFSKEyeData() : FormatFSKEyeData(signalFilePath);
            if (packetWindows == null)
                return records;
            List<FSKEyeData> result = new List<FSKEyeData>();
            foreach (var window in packetWindows)
            {
                foreach (FSKEyeData eye in records.FindAll(x => x.dtimestamp >= window.Item1 && x.dtimestamp <= window.Item3))
                {
                    eye.PacketType = window.Item4;
                    result.Add(eye);
                }
            }
            return result;
        }

        /// <summary>Eye records between two times (s); startRecord is the first of them.</summary>
        public List<FSKEyeData> FormatFSKEyeDataMPPTC2(double startTime, double endTime, ref FSKEyeData startRecord, string signalFilePath)
        {
            List<FSKEyeData> records = string.IsNullOrEmpty(signalFilePath) ? FormatFSKEyeData() : FormatFSKEyeData(signalFilePath);
            List<FSKEyeData> window = records.FindAll(x => x.dtimestamp >= startTime && x.dtimestamp <= endTime);
            if (window.Count > 0)
                startRecord = window[0];
            return window;
        }

        #endregion FSK eye data
    }
}
