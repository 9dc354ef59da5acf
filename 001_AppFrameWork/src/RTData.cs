/*
 * In-memory containers for sampled real-time channel data. RTDataChunk maps a channel number to an
 * RTChannelData, creating the entry on the channel's first ADC sample and appending afterwards;
 * decoded and raw values are appended only to channels that already exist. RTChannelData keeps
 * four separate lists (16-bit ADC samples, uint values, decoded doubles and raw ulongs) and can
 * average decoded or raw values in fixed-size blocks separated by skipped gaps.
 * RTDataPowerLossCalib bundles four such channels with packet and data time bounds and index
 * bounds, while DecodedDataChunk and RTPlotPoint are plain holders; all of them are marked
 * Serializable.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace AppFrameWork
{
    [Serializable]
    public class RTPlotPoint
    {
        public long Index;
        public short Value;
        public RTPlotPoint(long dataIndex, short val)
        {
            this.Index = dataIndex;
            Value = val;
        }
    }

    [Serializable]
    public class RTChannelData
    {
        /// <summary>
        /// Receives only values passed through AddPoint(uint). The static type of the argument
        /// picks the overload, so a ushort goes to Data instead.
        /// </summary>
        public List<uint> lsRMS2msData;
        public List<ushort> Data;
        /// <summary>
        /// DecodeData and RawData are independent lists. Their indices stay aligned only when
        /// callers append to both together, as RTDataPowerLossCalib does.
        /// </summary>
        public List<double> DecodeData;
        public List<ulong> RawData;

        /// <summary>
        /// Starts a channel with one ADC sample already in Data; RTDataChunk.AddChannel uses this
        /// for a channel's first sample.
        /// </summary>
        public RTChannelData(ushort adcValue, int numberOfSamplePerDisplayPoint = 50)
        {
            lsRMS2msData = new List<uint>();
            Data = new List<ushort>();
            DecodeData = new List<double>();
            RawData = new List<ulong>();
            Data.Add(adcValue);
        }
        public RTChannelData(List<ushort> udata)
        {
            lsRMS2msData = new List<uint>();
            Data = new List<ushort>();
            DecodeData = new List<double>();
            RawData = new List<ulong>();
            Data.AddRange(udata);
        }
        public RTChannelData()
        {
            lsRMS2msData = new List<uint>();
            Data = new List<ushort>();
            DecodeData = new List<double>();
            RawData = new List<ulong>();
        }
        /// <summary>
        /// Two bytes are read as one little-endian sample. Any other count is read as four bytes
        /// giving two samples, so a list shorter than four (other than two) throws, and bytes past
        /// the fourth are ignored. The choice depends only on the count, so
        /// RTDataChunk.AddChannel32 on a new channel with a two-byte list adds one sample.
        /// </summary>
        public RTChannelData(List<byte> data)
        {
            lsRMS2msData = new List<uint>();
            Data = new List<ushort>();
            DecodeData = new List<double>();
            RawData = new List<ulong>();
            if (data.Count == 2)
            {
                AddPoint16(data);
            }
            else
            {
                AddPoint32(data);
            }
        }
        public void AddDecodedData(double decodedData)
        {
            DecodeData.Add(decodedData);
        }
        public void AddRawData(ulong rawData)
        {
            RawData.Add(rawData);
        }
        public void AddPoint(ushort adcValue)
        {
            try
            {
                Data.Add(adcValue);
            }
            catch (Exception)
            { }
        }
        public void AddPoint(uint adcValue)
        {
            try
            {
                lsRMS2msData.Add(adcValue);
            }
            catch (Exception)
            { }
        }
        public void AddPoint16(List<byte> data)
        {
            // Little-endian: data[0] is the low byte and data[1] the high byte, so bytes 0x34,
            // 0x12 give 0x1234. Only the first two bytes are read.
            Data.Add((ushort)((data[1] << 8) | (data[0])));
        }
        public void AddPoint32(List<byte> data)
        {
            // Bytes 0-1 and bytes 2-3 become two consecutive samples, in that order.
            Data.Add((ushort)((data[1] << 8) | (data[0])));
            Data.Add((ushort)((data[3] << 8) | (data[2])));
        }
        /// <summary>
        /// Averages DecodeData in blocks. Each step takes up to `sample` values starting at j, then
        /// advances by sample + window, so `window` values are skipped between blocks. With 10
        /// values, sample 3 and window 2, the blocks are 0-2 and 5-7, giving two averages; with 7
        /// values the second block is the partial 5-6. A sample of 0 gives Average an empty
        /// sequence, which throws; the exception is logged and the averages gathered so far are
        /// returned.
        /// </summary>
        public List<double> GetAvg(int sample, int window)
        {
            List<double> avgdata = new List<double>();
            try
            {
                for (int j = 0; j < DecodeData.Count;)
                {
                    var sData = DecodeData.Skip(j).Take(sample);
                    avgdata.Add(sData.Average());
                    j = j + sample + window;
                }
            }
            catch(Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("GetAvg for DecodeData , {0}", e));
            }
            return avgdata;
        }

        /// <summary>
        /// Walks RawData in the same blocks as GetAvg. Each block's mean is computed as a double
        /// and rounded by Math.Round's default to-even rule before converting back, so values 3 and
        /// 4 give 4, while 2 and 3 give 2.
        /// </summary>
        public List<ulong> GetAvg_RawData(int sample, int window)
        {
            List<ulong> avgdata = new List<ulong>();
            try
            {
                for (int j = 0; j < RawData.Count;)
                {
                    var sData = RawData.Skip(j).Take(sample);
                    avgdata.Add((ulong)Math.Round(sData.Average(x => (double)x)));
                    j = j + sample + window;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("GetAvg for RawData , {0}", e));
            }
            return avgdata;
        }
    }

    [Serializable]
    public class RTDataChunk
    {
        /// <summary>
        /// Maps a channel number to its data. It is filled on demand by the AddChannel methods,
        /// unless the second constructor pre-creates channels.
        /// </summary>
        public Dictionary<int, RTChannelData> ChannelInfo;
        public long TimeStamp;
        public int TicksPerSample;
        public int ValidSampleCount;
        public override string ToString()
        {
            // ChannelInfo is set by both constructors, so the count is always available here.
            return string.Format("TS:{0} Info:{1}", TimeStamp, ChannelInfo.Count);
        }
        public int errorcount = 0;
        public RTDataChunk(long ts = 0L, int ticksPerSample = 4000, int validByteCount = 0)
        {
            TimeStamp = ts;
            TicksPerSample = ticksPerSample;
            ValidSampleCount = validByteCount;
            Initialize();
        }

        /// <summary>
        /// Pre-creates empty channels 0 to 3, so AddDecodedData and AddRawData, which skip unknown
        /// channels, have somewhere to append.
        /// </summary>
        public RTDataChunk(bool updateChannelInfo, long ts = 0L, int ticksPerSample = 4000, int validByteCount = 0)
        {
            TimeStamp = ts;
            TicksPerSample = ticksPerSample;
            ValidSampleCount = validByteCount;
            Initialize();
            ChannelInfo.Add(2, new RTChannelData());
            ChannelInfo.Add(3, new RTChannelData());
            ChannelInfo.Add(0, new RTChannelData());
            ChannelInfo.Add(1, new RTChannelData());
        }


        private void Initialize()
        {
            ChannelInfo = new Dictionary<int, RTChannelData>();
        }

        /// <summary>
        /// The first sample for a channel creates its RTChannelData, and later samples append to
        /// Data. Errors are logged, not thrown.
        /// </summary>
        public void AddChannel(int channelNumber, ushort adcValue, int numberOfSamplesPerDisplayPoint)
        {
            try
            {
                if (!ChannelInfo.ContainsKey(channelNumber))
                    ChannelInfo.Add(channelNumber, new RTChannelData(adcValue, numberOfSamplesPerDisplayPoint));
                else
                    ChannelInfo[channelNumber].AddPoint(adcValue);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "RTData-> AddChannel :" + e); ;
            }
        }
        /// <summary>
        /// A new channel is built through RTChannelData(List&lt;byte&gt;), which decodes by byte
        /// count; an existing channel always reads exactly two bytes.
        /// </summary>
        public void AddChannel16(int channelNumber, List<byte> data)
        {
            try
            {
                if (!ChannelInfo.ContainsKey(channelNumber))
                    ChannelInfo.Add(channelNumber, new RTChannelData(data));
                else
                    ChannelInfo[channelNumber].AddPoint16(data);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "RTData-> AddChannel :" + e); ;
            }
        }
        public void AddChannel32(int channelNumber, List<byte> data)
        {
            try
            {
                if (!ChannelInfo.ContainsKey(channelNumber))
                    ChannelInfo.Add(channelNumber, new RTChannelData(data));
                else
                    ChannelInfo[channelNumber].AddPoint32(data);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "RTData-> AddChannel :" + e); ;
            }
        }

        /// <summary>
        /// Values for a channel that does not exist yet are dropped without a log entry; the same
        /// holds for AddRawData.
        /// </summary>
        public void AddDecodedData(int channelNumber, double decodeData)
        {
            try
            {
                if (ChannelInfo.ContainsKey(channelNumber))
                    ChannelInfo[channelNumber].AddDecodedData(decodeData);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "RTData-> AddDecodedData :" + e); ;
            }
        }

        public void AddRawData(int channelNumber, ulong rawData)
        {
            try
            {
                if (ChannelInfo.ContainsKey(channelNumber))
                    ChannelInfo[channelNumber].AddRawData(rawData);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "RTData-> AddDecodedData :" + e); ;
            }
        }
    }
    [Serializable]
    public class DecodedDataChunk
    {
        public double TimeStamp;
        public int TicksPerSample;
        public int ValidSampleCount;
        public Dictionary<int, List<ushort>> Channeldata = null;
        /// <summary>
        /// Same shape as RTDataChunk, but with a double timestamp and per-channel ushort lists; it
        /// starts with no channels.
        /// </summary>
        public DecodedDataChunk(double ts = 0L, int ticksPerSample = 4000, int validByteCount = 0)
        {
            TimeStamp = ts;
            TicksPerSample = ticksPerSample;
            ValidSampleCount = validByteCount;
            Channeldata = new Dictionary<int, List<ushort>>();
        }
    }

    [Serializable]
    public class RTDataPowerLossCalib
    {
        public double PktStartTime { get; set; }
        public double PktStopTime { get; set; }
        public double DataStartTime { get; set; }
        public double DataStopTime { get; set; }

        /// <summary>
        /// strat index  of the vla
        /// </summary>
        public int StartIndex { get; set; }
        /// <summary>
        ///  stop index of the vla
        /// </summary>
        public int StopIndex { get; set; }

        public int AssPac_StartIndex { get; set; }
        public int AssPac_StopIndex { get; set; }

        /// <summary>
        /// Channel and list references are fixed after construction by the private setters; callers
        /// change only their contents.
        /// </summary>
        public RTChannelData RectVoltage { get; private set; }
        public RTChannelData RectCurrent { get; private set; }
        public RTChannelData CoilVoltage { get; private set; }
        public RTChannelData CoilCurrent { get; private set; }
        public List<double> Loss { get; private set; }
        public List<double> Frequency { get; private set; }
        public List<double> Phase { get; private set; }
        public RTDataPowerLossCalib()
        {
            RectVoltage = new RTChannelData();
            RectCurrent = new RTChannelData();
            CoilVoltage = new RTChannelData();
            CoilCurrent = new RTChannelData();
            DataStartTime = 0;
            DataStopTime = 0;
            PktStartTime = 0;
            PktStopTime = 0;
            StartIndex = 0;
            StopIndex = 0;
            Loss = new List<double>();
            Frequency = new List<double>();
            Phase = new List<double>();
            AssPac_StartIndex = 0;
            AssPac_StopIndex = 0;
        }
        /// <summary>
        /// Appends the decoded and raw values as a pair, so RectVoltage.DecodeData[i] and
        /// RawData[i] describe the same sample. The three Add methods below follow the same pattern
        /// for their own channels.
        /// </summary>
        public void AddReactVoltage(ulong rawData, double deCodeData)
        {
            try
            {
                RectVoltage.DecodeData.Add(deCodeData);
                RectVoltage.RawData.Add(rawData);
            }
            catch (Exception)
            { }
        }
        public void AddReactCurrent(ulong rawData, double deCodeData)
        {
            try
            {
                RectCurrent.DecodeData.Add(deCodeData);
                RectCurrent.RawData.Add(rawData);
            }
            catch (Exception)
            { }
        }
        public void AddCoilCurrent(ulong rawData, double deCodeData)
        {
            try
            {
                CoilCurrent.DecodeData.Add(deCodeData);
                CoilCurrent.RawData.Add(rawData);
            }
            catch (Exception)
            { }
        }
        public void AddCoilVoltage(ulong rawData, double deCodeData)
        {
            try
            {
                CoilVoltage.DecodeData.Add(deCodeData);
                CoilVoltage.RawData.Add(rawData);
            }
            catch (Exception)
            { }
        }
    }
}
