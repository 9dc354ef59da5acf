/*
 * Converts between hex text and byte lists, thins a stored scope waveform down to min/max pairs
 * for plotting, and decodes signal capture files into period tables, CSV exports and a drawable
 * 0/1 trace. decodeADCtimeperiod fills the adcTimePerioddata field and sets ADCStopTime.
 * DrawADCdata reads only that field, so the decode must run first or the trace comes back empty or
 * stale. GetDisplaySeries reads its samples and sample rate from TekScopewfmFIle. DecodeDMA3data
 * hands parsing to the stream service and only writes the per-capture CSV files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using AppFrameWork;
using PelvoTec.DataPoints;
using TelroTra;
using LordeLix;
using QiDataResultsModel.UIModels;

namespace QiDataModelTPR
{
    /// <summary>
    /// This helper class.
    /// </summary>
    /// <seealso cref="AppFrameWork.IcontrollerHelper" />
    public partial class ControllerHelperTPR : IcontrollerHelper
    {
        #region Communications

        /// <summary>
        /// Changes the string to bytes.
        /// </summary>
        /// <param name="Rawdata">The rawdata.</param>
        /// <returns></returns>
        public List<byte> GetbytesFromString(string Rawdata)
        {
            // A null input returns this empty list, and any exception returns the bytes gathered
            // so far.
            List<byte> _bytesData = new List<byte>();
            try
            {
                if (Rawdata != null)
                {
                    // The 0x and 0X prefixes are removed before scanning, so only the hex digits
                    // after them are paired.
                    Rawdata = Rawdata.Replace("0x", "");
                    Rawdata = Rawdata.Replace("0X", "");
                    byte[] _datacon = Encoding.ASCII.GetBytes(Rawdata);
                    var _byteChar = "";
                    for (int byteloop = 0; byteloop < _datacon.Length; byteloop++)
                    {
                        // Accepts ASCII 48-57 (0-9), 65-70 (A-F) and 97-102 (a-f). Any other
                        // character drops a half-collected digit, so "A1 B2" gives 0xA1, 0xB2, and
                        // "A 1B" gives only 0x1B.
                        if ((_datacon[byteloop] >= 48 && _datacon[byteloop] <= 57) | (_datacon[byteloop] >= 65 && _datacon[byteloop] <= 70) | ((_datacon[byteloop] >= 97 && _datacon[byteloop] <= 102)))
                        {
                            _byteChar = _byteChar + Convert.ToChar(_datacon[byteloop]);
                        }
                        else
                        {
                            _byteChar = "";
                        }
                        // Each completed pair of digits becomes one byte. A single digit left at
                        // the end of the input is discarded.
                        if (_byteChar.Length == 2)
                        {
                            _bytesData.Add(Convert.ToByte(_byteChar, 16));
                            _byteChar = "";
                        }
                    }
                }
            }
            catch (Exception ex)
            { }
            return _bytesData;
        }

        /// <summary>
        /// Gets the string from bytes.
        /// </summary>
        /// <param name="Bytelist">The bytelist.</param>
        /// <returns></returns>
        public string GetStringFromBytes(List<byte> Bytelist)
        {
            string datastring = "";
            try
            {
                // BitConverter gives "0A-FF" for {0x0A, 0xFF}, and replacing the dashes gives "0A
                // FF". A null list throws inside the try, so the result is an empty string.
                datastring = BitConverter.ToString(Bytelist.ToArray(), 0).Replace("-", " ");
            }
            catch (Exception ex)
            { }

            return datastring;
        }
        /// <summary>
        /// Gets the display series.
        /// </summary>
        /// <param name="newStartTime">The new start time.</param>
        /// <param name="newEndTime">The new end time.</param>
        /// <returns></returns>
        public List<double> GetDisplaySeries(double newStartTime, double newEndTime)
        {
            List<double> displayData = new List<double>();
            // Dividing each time by SampleRate and truncating toward zero turns it into a sample
            // index into DataChunkBuffer.
            long nStartPoint = (long)(newStartTime / TekScopewfmFIle.SampleRate);
            long nEndPoint = (long)(newEndTime / TekScopewfmFIle.SampleRate);
            // When both times are zero or negative, the whole buffer is used.
            if ((newStartTime <= 0) && (newEndTime <= 0))
            {
                nStartPoint = 0;
                nEndPoint = TekScopewfmFIle.DataChunkBuffer.Length;
            }
            if (nEndPoint > TekScopewfmFIle.DataChunkBuffer.Length)
                nEndPoint = TekScopewfmFIle.DataChunkBuffer.Length;
            // The start and end indices are stored crosswise here, so adjEndPoint holds the start
            // and both adjStartPoint and lookAtPoints hold the end.
            long adjEndPoint = nStartPoint;
            long adjStartPoint = nEndPoint;
            long lookAtPoints = adjStartPoint;
            int maxDisplayPoints = 2000;

            // A start past the end returns an empty list.
            if (adjEndPoint > adjStartPoint)
            {
                return displayData;
            }
            // Numerator and denominator are both end minus start, so the ratio is 1 and the point
            // budget stays 2000. When start equals end the ratio is NaN, but the range check below
            // then fails and the list stays empty.
            double ratio = (adjStartPoint - adjEndPoint) / (double)(lookAtPoints - adjEndPoint);
            maxDisplayPoints = (int)(maxDisplayPoints * ratio);
            long timeTracking = 0;
            int bigdata = TekScopewfmFIle.DataChunkBuffer.Length;
            // A buffer shorter than the point budget yields no points at all, whatever range was
            // asked for.
            if (bigdata >= maxDisplayPoints)
            {
                int startpoint = (int)nStartPoint;
                int endpoint = (int)nEndPoint;
                if (startpoint >= 0 && startpoint < endpoint && endpoint <= TekScopewfmFIle.DataChunkBuffer.Length)
                {
                    // Samples per output pair: a 1,000,000-sample range gives groupSet 500 and
                    // stepInData 1000, so 1000 buckets of two values make 2000 points. A
                    // 1,500-sample range is raised to 1, so every two samples give a min and a
                    // max.
                    double groupSet = (double)(endpoint - startpoint) / maxDisplayPoints;
                    if (groupSet < 1)
                        groupSet = 1;
                    int stepInData = (int)(Math.Floor((double)groupSet)) * 2;
                    double mindiff = 0;
                    double maxdiff = 0;
                    mindiff = TekScopewfmFIle.DataChunkBuffer[startpoint];
                    maxdiff = TekScopewfmFIle.DataChunkBuffer[startpoint];
                    int minposition = startpoint;
                    int maxposition = startpoint;
                    int sampleCounter = 0;
                    long tickstep = (long)(TekScopewfmFIle.SampleRate * 1e+08);
                    for (int loop = startpoint; loop < endpoint; loop++)
                    {
                        double AveValue = 0;
                        AveValue = TekScopewfmFIle.DataChunkBuffer[loop];
                        // sampleCounter is 0 at the start of each bucket, so the first sample
                        // resets both the min and the max.
                        if (AveValue < mindiff || sampleCounter == 0)
                        {
                            mindiff = AveValue;
                            minposition = loop;
                        }

                        if (AveValue > maxdiff || sampleCounter == 0)
                        {
                            maxdiff = AveValue;
                            maxposition = loop;
                        }
                        sampleCounter++;

                        // Each full bucket adds its min and max in the order they occurred, which
                        // keeps the shape of the trace. Samples left over after the last full
                        // bucket are dropped.
                        if (sampleCounter == stepInData)
                        {
                            if (minposition > maxposition)
                            {
                                displayData.Add(maxdiff);
                                displayData.Add(mindiff);
                            }
                            else
                            {
                                displayData.Add(mindiff);
                                displayData.Add(maxdiff);
                            }
                            timeTracking += tickstep;
                            sampleCounter = 0;
                        }
                    }
                }
            }
            return displayData;
        }

        /// <summary>
        /// Decodes the A DCT imeperiod.
        /// </summary>
        /// <returns></returns>
        public List<ADCTimePeriods> decodeADCtimeperiod()
        {
            // Resets the shared list and stop time, so a missing file leaves both empty or zero.
            adcTimePerioddata = new List<ADCTimePeriods>();
            string filename = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\SignalFile.txt";
            List<ADCTimePeriods> _timePeriodsGreenData = new List<ADCTimePeriods>();
            double dtotaltime = 0;
            ADCStopTime = 0;
            if (File.Exists(filename))
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    string txtString = sr.ReadToEnd();
                    txtString = txtString.ToLower();
                    txtString = txtString.Replace("\r", "");
                    // Lowercasing and removing carriage returns leaves one hex word per line.
                    // Blank lines, including the one after a final newline, are skipped below.
                    string[] strhexvalues = txtString.Split('\n');
                    string filecsv = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\SignalFile.csv";
                    if (File.Exists(filecsv))
                    {
                        // The CSV is rebuilt from scratch on every call.
                        File.Delete(filecsv);
                    }
                    using (StreamWriter sr1 = new StreamWriter(filecsv, false, Encoding.GetEncoding("windows-1250")))
                    {
                        try
                        {
                            sr1.WriteLine("OnTime(ns),OffTime(ns),Tperiod(ns),Freq(Hz),DutyCycle(%)");
                            for (int i = 0; i < strhexvalues.Length; i++)
                            {
                                ADCTimePeriods timeset = new ADCTimePeriods();
                                if (strhexvalues[i] != "")
                                {
                                    // The upper 16 bits hold the on count and the lower 16 bits
                                    // the full period count, each count being 5 ns. For
                                    // "00280064", on is 40 (200 ns), the period is 100, and off is
                                    // 60 (300 ns).
                                    UInt32 data = Convert.ToUInt32(strhexvalues[i], 16);
                                    timeset.ONtime = (short)((data >> 16) & 0xFFFF);
                                    timeset.dONtime_ns = timeset.ONtime * 5.0;
                                    int totalPeriod = (int)data & 0xFFFF;
                                    timeset.OFFtime = (short)((data & 0xFFFF) - timeset.ONtime);
                                    timeset.dOFFtime_ns = timeset.OFFtime * 5.0;
                                    dtotaltime += (timeset.dONtime_ns + timeset.dOFFtime_ns);
                                    _timePeriodsGreenData.Add(timeset);
                                    // The duty cycle is the off share of the period: 60 of 100
                                    // gives 60.
                                    double dutycycle = (((double)timeset.OFFtime / (timeset.OFFtime + timeset.ONtime)) * 100);
                                    // The frequency also treats a count as 5 ns and divides by 1000.
                                    // A total of 100 gives 1 / 500 ns / 1000 = 2000.
                                    double dFreq = (1.0 / (totalPeriod * 5e-09)) / 1000;
                                    sr1.WriteLine($"{timeset.ONtime*5},{timeset.OFFtime*5},{(timeset.OFFtime + timeset.ONtime)*5},{dFreq.ToString("0.##")},{dutycycle.ToString("0.##")}");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A line that is not valid hex throws, which ends the loop. Rows
                            // parsed before it stay in the list and the CSV.
                            sr1.Dispose();
                        }
                    }
                    // ADCStopTime is the sum of on and off times in nanoseconds, 500 for the
                    // example line.
                    ADCStopTime = (long)dtotaltime;
                }
            }
            // The shared field and the returned list hold the same entries. DrawADCdata reads the
            // field.
            adcTimePerioddata.AddRange(_timePeriodsGreenData);
            return _timePeriodsGreenData;
        }


        /// <summary>
        /// Decodes the DM a3data.
        /// </summary>
        public void DecodeDMA3data()
        {
            List<FSKEyeData> DMA3EyeData = new List<FSKEyeData>();
            // The app mode picks which stream service parser reads SignalFile.log. Every returned
            // capture is exported by index.
            if (AppFrameWork.FWAppObj.FWHost.AppMode == AppModule.RFTest)
                DMA3EyeData = m_c3EngineTPR.objtesterComm.m_StrmSrv.FormatFSKEyeData(AppFrameWork.FWAppObj.FWHost.DirSignalPath + "SignalFile.log");
            else
                DMA3EyeData = m_c3EngineTPR.objtesterComm.m_StrmSrv.FormatFSKEyeDataMPP(AppFrameWork.FWAppObj.FWHost.DirSignalPath + "SignalFile.log", null);
            for (int loop = 0; loop < DMA3EyeData.Count; loop++)
            {
                // Each capture index gets its own pair of files, and they are rewritten on every
                // call.
                string filename1 = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\QiSignalCapture" + loop.ToString() + "_DMA3Timeperiods.csv";
                try
                {
                    if (File.Exists(filename1))
                    {
                        try
                        {
                            // If the delete fails it is ignored, and the StreamWriter below
                            // overwrites the file anyway.
                            File.Delete(filename1);
                        }
                        catch
                        { }
                    }
                    using (var outputFile = new StreamWriter(filename1))
                    {
                        // The first line is timeticks scaled by 1e-8, the same tick size
                        // DrawADCdata uses for its end time. One value per line follows, and
                        // failures for one file are swallowed without affecting the other.
                        var timeperiodsdata = (DMA3EyeData[loop].timeticks * 1e-08).ToString() + "\n";
                        timeperiodsdata += String.Join("\n", DMA3EyeData[loop].Timeperiods);
                        outputFile.WriteLine(timeperiodsdata);
                    }
                }
                catch (Exception ex)
                { }
                filename1 = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\QiSignalCapture" + loop.ToString() + "_DMA3CoilVOtlage.csv";
                try
                {
                    if (File.Exists(filename1))
                    {
                        try
                        {
                            File.Delete(filename1);
                        }
                        catch
                        { }
                    }
                    using (var outputFile = new StreamWriter(filename1))
                    {
                        var timeperiodsdata = (DMA3EyeData[loop].timeticks * 1e-08).ToString() + "\n";
                        timeperiodsdata += String.Join("\n", DMA3EyeData[loop].CoilVoltage);
                        outputFile.WriteLine(timeperiodsdata);
                    }
                }
                catch (Exception ex)
                { }
            }
        }

        /// <summary>
        /// Expands each decoded period into a step trace with one point per 10 ns: 1 during the on
        /// time and 0 during the off time. The y axis runs 0 to 2, so the pulses sit in its lower
        /// half.
        /// </summary>
        public ShortDisplayPoint DrawADCdata(double dstarttime, double dstoptime)
        {
            var retvalue = new ShortDisplayPoint();

            int DrwOnPower = 1;
            int DrwOffPower = 1;
            int DrwBlankPower = 0;
            double dtotaltime = 0;
            retvalue.AbsoluteStartTime = 0; 
            retvalue.StartDataLongTime = 0; 
            retvalue.YaxisMax = 2;
            retvalue.YaxisMin =  0;

            List<double> _timedata = new List<double>();
            for (int loop = 0; loop < adcTimePerioddata.Count; loop++)
            {
                // Point counts round up: 200 ns gives 20 points, and a 15 ns time (3 counts) gives
                // 2.
                for (int pp = 0; pp < adcTimePerioddata[loop].dONtime_ns / 10.0; pp++)
                {
                    // DrwOffPower is 1 and is the value used for on time. DrwOnPower is never
                    // read.
                    _timedata.Add(DrwOffPower);
                }
                for (int pp = 0; pp < adcTimePerioddata[loop].dOFFtime_ns / 10.0; pp++)
                {
                    _timedata.Add(DrwBlankPower);
                }
                dtotaltime += (adcTimePerioddata[loop].dONtime_ns + adcTimePerioddata[loop].dOFFtime_ns);
            }
            retvalue.DisplayDataChunk.AddRange(_timedata);
            // The end time is the summed period time in ns converted to 1e-8 s ticks. The start
            // and stop arguments are not used.
            retvalue.AbsoluteEndTime = (long)(dtotaltime / 10.0); 
            retvalue.EndDataLongTime =(long)(dtotaltime / 10.0); 

            return retvalue;
        }
        #endregion
    }
}
