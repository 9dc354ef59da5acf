/*
 * Turns hex text into bytes, thins a large sample buffer into a min/max series for plotting, and
 * reads a signal file of packed on/off counts into time periods, writing a CSV copy as it goes. It
 * also expands those periods into a square-wave point list and copies live power transfer values.
 * decodeADCtimeperiod refills the shared adcTimePerioddata list and ADCStopTime, and DrawADCdata
 * expands whatever that list holds. GetDisplaySeries reads SampleRate and DataChunkBuffer from
 * TekScopewfmFIle directly.
 */
using AppFrameWork;
using AppFrameWork.PacketStreaming.PowerData;
using TelbeTix;
using PelvoTec.DataPoints;
using DorvoNor;
using PacketModuleLib;
using QiDataResultsModel.UIModels;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;

namespace WelvoTra
{
    public partial class ControllerHelperTPT : AppFrameWork.IcontrollerHelper
    {
        /// <summary>
        /// Collects hex digits in pairs and turns each pair into one byte, so "0x1A, 2 B3" gives
        /// [0x1A, 0xB3]. Null input or an exception gives the list built so far, which may be
        /// empty.
        /// </summary>
        public List<byte> GetbytesFromString(string Rawdata)
        {
            List<byte> datain = new List<byte>();
            try
            {
                if (Rawdata != null)
                {
                    Rawdata = Rawdata.Replace("0x", "");
                    Rawdata = Rawdata.Replace("0X", "");
                    byte[] bytedata = Encoding.ASCII.GetBytes(Rawdata);
                    string bytestr = "";
                    for (int i = 0; i < bytedata.Length; i++)
                    {
                        // Any character that is not a hex digit throws away a pending half pair,
                        // so a lone digit such as the "2" above is dropped rather than joined to
                        // the next group.
                        if (((bytedata[i] >= '0' && bytedata[i] <= '9')) || ((bytedata[i] >= 'A' && bytedata[i] <= 'F')) || ((bytedata[i] >= 'a' && bytedata[i] <= 'f')))
                        {
                            bytestr += Convert.ToChar(bytedata[i]).ToString();
                        }
                        else
                            bytestr = "";

                        if (bytestr.Length == 2)
                        {
                            datain.Add(Convert.ToByte(bytestr, 16));
                            bytestr = "";
                        }

                    }
                }
            }
            catch (Exception e)
            {

            }
            return datain;
        }
        /// <summary>
        /// Time bounds become buffer indices by dividing by SampleRate. When both bounds are zero
        /// or below, the whole buffer is used. The result holds min/max pairs, one pair per bucket
        /// of samples.
        /// </summary>
        public List<double> GetDisplaySeries(double newStartTime, double newEndTime)
        {
            List<double> displayChunk = new List<double>();
            // With SampleRate 1e-9 and a start of 2e-6, startidx is 2000.
            long startidx = (long)(newStartTime / TekScopewfmFIle.SampleRate);
            long endidx = (long)(newEndTime / TekScopewfmFIle.SampleRate);

            if (newStartTime <= 0 && newEndTime <= 0)
            {
                startidx = 0;
                endidx = TekScopewfmFIle.DataChunkBuffer.Length;
            }


            // Clamping only the end means a start past the buffer end produces firstDataIdx >
            // lastDataIdx, which returns an empty list.
            if (endidx > TekScopewfmFIle.DataChunkBuffer.Length)
                endidx = TekScopewfmFIle.DataChunkBuffer.Length;

            var firstDataIdx = startidx;
            var lastDataIdx = endidx;

            if (firstDataIdx > lastDataIdx)
                return displayChunk;

            var displayCount = 2000;
            var totalCount = lastDataIdx - firstDataIdx;
            var finalCount = lastDataIdx - firstDataIdx;

            // totalCount and finalCount are the same difference, so for a non-empty window calDiff
            // is 1 and displayCount stays 2000.
            var calDiff = totalCount / (double)finalCount;
            displayCount = (int)(displayCount * calDiff);

            long totalSearchTimeCount = 0;

            var dataCount = TekScopewfmFIle.DataChunkBuffer.Length;

            // A buffer with fewer than displayCount samples returns an empty list.
            if (dataCount >= displayCount)
            {
                int searchIdx_fr = (int)startidx;
                int searchIdx_to = (int)endidx;

                // A negative start index from a negative start time returns an empty list here.
                if (searchIdx_fr < 0 || searchIdx_to > TekScopewfmFIle.DataChunkBuffer.Length)
                    return displayChunk;

                var averageCnt = (searchIdx_to - searchIdx_fr) / (double)displayCount;

                if (averageCnt < 1)
                    averageCnt = 1;

                // Each bucket spans twice the whole number of samples per display point. For
                // example, 1,000,000 samples give averageCnt 500 and oneBufLen 1000, so there are
                // 1000 buckets and 2000 values. Samples after the last full bucket are not
                // emitted.
                int oneBufLen = (int)Math.Floor(averageCnt) * 2;

                double absmaxVal = 0;
                double absminVal = 0;

                absmaxVal = TekScopewfmFIle.DataChunkBuffer[searchIdx_fr];
                absminVal = TekScopewfmFIle.DataChunkBuffer[searchIdx_fr];

                int aimidx_max = searchIdx_fr;
                int aimidx_min = searchIdx_fr;

                int int_count = 0;

                var stepTime = (long)((TekScopewfmFIle.SampleRate) * 100000000);

                for (var i = searchIdx_fr; i < searchIdx_to; ++i)
                {
                    double tVal = 0;
                    tVal = TekScopewfmFIle.DataChunkBuffer[i];

                    // When int_count is 0 a new bucket starts, so the first sample resets both min
                    // and max.
                    if ((tVal < absminVal) || (int_count == 0))
                    {
                        absminVal = tVal;
                        aimidx_min = i;
                    }

                    if ((tVal > absmaxVal) || (int_count == 0))
                    {
                        absmaxVal = tVal;
                        aimidx_max = i;
                    }

                    ++int_count;

                    if (int_count == oneBufLen)
                    {
                        // The pair is written in the order the two extremes occurred, which keeps
                        // the direction of a rise or fall in the plot.
                        if (aimidx_min > aimidx_max)
                        {
                            displayChunk.Add(absmaxVal);
                            displayChunk.Add(absminVal);
                        }
                        else
                        {
                            displayChunk.Add(absminVal);
                            displayChunk.Add(absmaxVal);
                        }

                        int_count = 0;
                        totalSearchTimeCount += stepTime;
                    }
                }
            }

            return displayChunk;
        }
        /// <summary>
        /// Each non-empty line is a 32-bit hex word. The upper 16 bits are the on count and the
        /// lower 16 bits are the whole period count. Counts are scaled by 5 ns. If the file is
        /// missing, the result is an empty list and ADCStopTime is 0.
        /// </summary>
        public List<ADCTimePeriods> decodeADCtimeperiod()
        {
            // Resetting the shared list first means a missing file leaves it empty, not holding
            // the previous decode.
            adcTimePerioddata = new List<ADCTimePeriods>();
            var SignalFilepath = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\SignalFile.txt";
            List<ADCTimePeriods> adcData = new List<ADCTimePeriods>();
            double accTime = 0;
            ADCStopTime = 0;
            if (System.IO.File.Exists(SignalFilepath))
            {

                using (var sw = new System.IO.StreamReader(SignalFilepath))
                {
                    string signalString = sw.ReadToEnd();
                    signalString = signalString.ToLower();
                    signalString = signalString.Replace("\r", "");
                    string[] sigData = signalString.Split('\n');
                   
                    //Save CSV file for Debug purpose. 
                    //it will produce cvs file in AppData\SignalFiles\SignalFile.csv 
                    string CSVpath = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\SignalFile.csv";
                    if (System.IO.File.Exists(CSVpath))
                        System.IO.File.Delete(CSVpath);
                    using (var cs = new System.IO.StreamWriter(CSVpath, false, Encoding.GetEncoding("windows-1250")))
                    {
                        try
                        {
                            cs.WriteLine("OnTime(ns),OffTime(ns),Tperiod(ns),Freq(Hz),DutyCycle(%)");
                            for (int i = 0; i < sigData.Length; i++)
                            {
                                ADCTimePeriods data = new ADCTimePeriods();
                                if (sigData[i] != "")
                                {
                                    // A line that is not hex throws here. The catch below ends the
                                    // loop, but the periods already parsed are kept and counted in
                                    // ADCStopTime.
                                    uint bitData = Convert.ToUInt32(sigData[i], 16);
                                    // The Int16 cast makes counts above 0x7FFF negative.
                                    data.ONtime = (Int16)((bitData >> 16) & 0xffff);
                                    data.dONtime_ns = ((double)data.ONtime * 5);
                                    int Temp = (int)(bitData & 0xFFFF);
                                    data.OFFtime = (Int16)((bitData & 0xffff) - ((UInt32)data.ONtime));
                                    data.dOFFtime_ns = ((double)data.OFFtime * 5);
                                    accTime += (data.dONtime_ns + data.dOFFtime_ns);

                                    adcData.Add(data);

                                    // Example line "00640190": on is 100 counts (500 ns), the
                                    // period is 400 counts, off is 300 counts (1500 ns). The duty
                                    // cycle written is the off share, 75, and freq is
                                    // 1/(400*5e-9)/1000 = 500.
                                    double dutyCycle = (data.OFFtime / (data.OFFtime + (double)data.ONtime)*100);
                                    double freq = (1/(Temp * 5e-9))/1000;

                                    cs.WriteLine(string.Format("{0},{1},{2},{3},{4}",(data.ONtime * 5),(data.OFFtime * 5),((data.OFFtime+data.ONtime)*5),freq.ToString("0.##"), dutyCycle.ToString("0.##")));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            cs.Dispose();
                        }
                    }

                    // This is the sum of all on and off times in nanoseconds, with the fraction
                    // cut off.
                    ADCStopTime = (long)accTime;
                }
            }
            adcTimePerioddata.AddRange(adcData);
            return adcData;
        }

        /// <summary>
        /// Each period adds its on time divided by 10 as points of value 1, then its off time
        /// divided by 10 as points of 0. That gives one point per 10 ns, so 500 ns on and 1500 ns
        /// off give 50 ones and 150 zeros. The Y axis runs from 0 to 2, which leaves room above the
        /// high level of 1.
        /// </summary>
        public ShortDisplayPoint DrawADCdata(double dstarttime, double dstoptime)
        {
            ShortDisplayPoint dataChunk = new ShortDisplayPoint();
            int tVal = 1;
            int tStopVal = 1;
            int iOff = 0;
            double accTime = 0;
            dataChunk.AbsoluteStartTime = 0;
            dataChunk.StartDataLongTime = 0;
            dataChunk.YaxisMax = 2;
            dataChunk.YaxisMin = 0;
            List<double> displayChunk = new List<double>();
            for (int i = 0; i < adcTimePerioddata.Count; i++)
            {
                // The bound is a double, so a time that is not a multiple of 10 rounds the point
                // count up: 505 ns gives 51 points.
                for (int j = 0; j < (adcTimePerioddata[i].dONtime_ns/10); j++)
                    displayChunk.Add(tStopVal);
                for (int j = 0; j < (adcTimePerioddata[i].dOFFtime_ns/10); j++)
                    displayChunk.Add(iOff);

                accTime +=  adcTimePerioddata[i].dONtime_ns + adcTimePerioddata[i].dOFFtime_ns; 
            }
            dataChunk.DisplayDataChunk.AddRange(displayChunk);

            // The end times use the same 10 ns point units, so they equal the point count when
            // every time is a multiple of 10.
            dataChunk.AbsoluteEndTime = (long)(accTime / 10.0);
            dataChunk.EndDataLongTime = (long)(accTime / 10.0);
            return dataChunk;
        }
        /// <summary>
        /// Starts from a new info object for the current mode and, only in CHRGFULLDUPLEX while
        /// transferring power, copies the host's value for each key that object already has. Host
        /// keys it lacks are ignored, and keys the host lacks keep their defaults. Errors are
        /// logged and the partly filled object is returned.
        /// </summary>
        public PowerTransferInfo GetPowerTransferInfo()
        {
            PowerTransferInfo PowerinfoData = new PowerTransferInfo(FWAppObj.FWHost.AppMode);
            try
            {
                if ((FWAppObj.FWHost.AppMode == AppModule.CHRGFULLDUPLEX) && (FWAppObj.FWHost.HostState == HostState.TRANSFERPOWER))
                {
                    var transferInfo = FWAppObj.FWHost.PowerTransferInfo;
                    if (transferInfo?.PowerTransferDatas != null)
                    {

                        // Keys are copied to a list first because assigning into the dictionary
                        // while enumerating its Keys would throw.
                        foreach (var key in PowerinfoData.PowerTransferDatas.Keys.ToList())
                        {
                            AppFrameWork.PacketStreaming.PowerData.PowerData powerData;
                            if (transferInfo.PowerTransferDatas.TryGetValue(key, out powerData))
                            {
                                PowerinfoData.PowerTransferDatas[key] = powerData;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, StaticHelpers.GetCurrentClassMethodName(e));
            }
            return PowerinfoData;
        }
    }
}
