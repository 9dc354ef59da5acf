/*
 * Stores eye-diagram samples from DMA packets, plus FSK timing data. EyeDMAData holds lanes 0–4;
 * UpdateChunkData passes each incoming chunk to one lane's EyeChannelData. That lane appends the
 * chunk's SampleInfo items, each pairing a raw word with its decoded value, and records the
 * chunk's timestamp under the index where the chunk starts. FSKEyeData is a separate holder for
 * FSK period and coil-voltage lists, with a sample interval that depends on the app mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Printing;
using AppFrameWork;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.Tracing;

using TelroTra.SysData;
using Calibration.Communication;

namespace TelroTra
{ 
    public class EyeDMAData
    {
        public Dictionary<int, EyeChannelData> AllLaneData { get; }
        public int PacketIndex = 0 ;
        public EyeDMAData()
        {
            // Exactly five lanes, keyed 0 to 4.
            AllLaneData = new Dictionary<int, EyeChannelData>();
            AllLaneData.Add(0, new EyeChannelData());
            AllLaneData.Add(1, new EyeChannelData());
            AllLaneData.Add(2, new EyeChannelData());
            AllLaneData.Add(3, new EyeChannelData());
            AllLaneData.Add(4, new EyeChannelData());
            
        }
        public void UpdateChunkData(long timeStampTick, int ChId, List<SampleInfo> samples)
        {
            // A ChId outside 0–4 throws KeyNotFoundException.
            AllLaneData[ChId].UpdateData(timeStampTick, samples);
        }
    }

    public class SampleInfo
    {
        public ulong RawData = 0;
        public double DecodedData = 0;

        public SampleInfo(ulong rawData, double decodedData)
        { 
            RawData = rawData;
            DecodedData = decodedData;
        }
        public override string ToString()
        {
            return string.Format("Raw:{0} Dec:{1}", RawData, DecodedData);
        }
    }

    public class EyeChannelData
    {        
        public Dictionary<int, long> TimeStamp { get; set; }
        public List<SampleInfo> SampleInft { get; set; }
        public EyeChannelData()
        {
            TimeStamp = new Dictionary<int, long>();
            SampleInft = new List<SampleInfo>();
        }
        public override string ToString()
        {
            if(TimeStamp.Count > 0)
            {
                // Scales ticks by 1e-8 to show seconds, e.g. 250000000 becomes 2.5S; this shows
                // the first and last chunk times.
                return string.Format("{0}S : {1}S", TimeStamp.First().Value * 1e-8, TimeStamp.Last().Value * 1e-8);
            }
            return "";
        }

        public void UpdateData(long timeStamp, List<SampleInfo> samples)
        {
            // The key is the sample count before the append, so a 100-sample first chunk is keyed
            // 0 and the next is keyed 100. An empty chunk leaves the count unchanged, so the next
            // Add reuses the key and throws ArgumentException.
            TimeStamp.Add(SampleInft.Count, timeStamp);
            SampleInft.AddRange(samples);
        }
    }

    public class FSKEyeData
    {
        public long timeticks = -1;
        public double dtimestamp = -1;
        public List<UInt32> dataList = new List<uint>();
        public List<double> Timeperiods = new List<double>();

        public double sampleinterval_ns = 5;

        public double MinTimeperiod = -1;
        public double MaxTimeperiod = -1;
        public double FSKCycleMode = -1;

        public List<Int16> CoilVoltage = new List<Int16>();

        public MsgType PacketType = MsgType.FSKDATA;

        public int ChannelId = 0;

        public FSKEyeData()
        {
            // In QI_2_0 mode each sample is 0.3125 ns apart; in any other mode it is 5 ns.
            if (FWAppObj.FWHost.AppMode == AppModule.QI_2_0)
                sampleinterval_ns = 0.3125;
            else
                sampleinterval_ns = 5.0;

            PacketType = MsgType.FSKDATA;
        }
    }
}
