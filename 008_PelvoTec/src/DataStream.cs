using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PelvoTec.DataPoints;
using AppFrameWork;
using System.ComponentModel;
using CalibLibrary;
using System.Security.Cryptography;
using CalibLibrary.SysData.Data.BaseClass;

    /// <summary>
    /// Class handling data stream buffer operations for waveform data acquisition and processing
    /// Manages multiple buffer levels (L0, L1, L2, L3) for different data resolution and storage needs
    /// Handles both real-time data streaming and historical data recall from stored files
    /// Provides core waveform data management for the BRIVATRA WaveDataAquisition system
    /// </summary>
namespace PelvoTec
{
    [Serializable]
    public class DataStream : IDisposable
    {
        public int NumberOfPoints = 0;
        double CLOCK_TICK_TIME = 10e-9;
        readonly int m_L0SIZE = 1000000;// Store all data in the File(10 secs)
        readonly int m_L1SIZE = 250000;// Raw short displayPoints 
        readonly int m_L2SIZE = 50000;
        readonly int m_L3SIZE = PlotHelper.L3BufferSize_DisplayBuffer;

        /// <summary>
        /// Calibration detail for MPP and C3 module
        /// </summary>
        public List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> MemBank_MPPAllChannels = null;

        public double SampleIntervel = 1; //only in case of msec set to 1000
        double m_StartTime = 0;
        readonly string m_FileDirectory = FWAppObj.FWHost.AppDataFolder + "SignalFiles";
        string m_name = "";
        private int ChIndex = 0;
        double m_PreviousStartTime = 0;
        double m_PreviousEndTime = 0;

        /// <Summary>
        /// Data Stream class has various buffers that holds the specific datapoints required for different
        /// display scales. Like when the graph x-axis shows 1 sec of data it will call Get_DisplaySeries for
        /// 1 sec of data and if the x-axis shows 2 sec of data then ... and so on
        /// </Summary>

        public FileBuffer m_Buffer0 = null; //file
        public MemoryBuffer m_Buffer1 = null; //memory
        public MemoryBuffer m_Buffer2 = null; //memory
        public MemoryBuffer m_Buffer3 = null; //memory
        /// <Summary>
        /// Creates the data stream with its file buffer and memory buffers
        /// </Summary>
        /// <param name="fileName"></param>
        /// <param name="iChIndex"></param>
        /// <param name="l0Size"></param>
        /// <param name="l1Size"></param>
        /// <param name="l2Size"></param>
        /// <param name="dir"></param>
        public DataStream(string fileName, int iChIndex, int l0Size = 500000, int l1Size = 1000000, int l2Size = 50000, string dir = null)
        {
            ChIndex = iChIndex;
            if (dir != null)
                m_FileDirectory = dir;

            string tempFilePath = m_FileDirectory + "\\" + fileName;
            m_name = fileName;
            m_L0SIZE = l0Size;
            m_L1SIZE = l1Size;
            m_L2SIZE = l2Size;
            m_Buffer0 = new FileBuffer(tempFilePath, ChIndex, l0Size);
            m_Buffer1 = new MemoryBuffer(ChIndex, m_L1SIZE);
            m_Buffer2 = new MemoryBuffer(ChIndex, m_L2SIZE);
            m_Buffer3 = new MemoryBuffer(ChIndex, m_L3SIZE);
            m_PreviousDisplayPoints = new List<BasePoint>();
            MemBank_MPP = new List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>>();
            MemBank_MPPAllChannels = new List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>>();
        }

        /// <summary>
        /// Gets or sets the starting time for the waveform data stream in seconds
        /// Setting the value propagates to all buffer levels (L0, L1, L2, L3) for synchronization
        /// </summary>
        public double StartTime
        {
            get
            {
                return m_StartTime * CLOCK_TICK_TIME;
            }
            set
            {
                m_StartTime = value;
                long lTempStartTime = (long)m_StartTime;
                m_Buffer0.StartTime = lTempStartTime;
                m_Buffer1.StartTime = lTempStartTime;
                m_Buffer2.StartTime = lTempStartTime;
                m_Buffer3.StartTime = lTempStartTime;
            }
        }
        /// <summary>
        /// Gets the ending time of the waveform data stream in seconds
        /// Provides access to the end time of the primary buffer (L0)
        /// </summary>
        public double EndTime
        {
            get
            {
                return m_Buffer0.EndTime;
            }
        }
        /// <summary>
        /// Gets the ending time of the display buffer (L3) in seconds
        /// Provides access to the end time of the short term display buffer
        /// </summary>
        public double EndTimeBuffer3
        {
            get
            {
                return m_Buffer3.EndTime;
            }
        }
        double m_Offset;
        double m_AvgGradient_MPP;
        List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> m_MemBank_Mpp;
        Dictionary<int, Gradientinfo> m_Gradient;
        List<BasePoint> m_PreviousDisplayPoints;

        /// <summary>
        /// Gets or sets the ADC offset value used for voltage calculations
        /// Represents the zero point offset for ADC sample to voltage conversion
        /// </summary>
        public double Offset
        {
            get => m_Offset;
            set => m_Offset = value;
        }
        /// <summary>
        /// Gets or sets the average gradient for MPP mode calibration in μV/count
        /// Used for MPP mode ADC to voltage conversion calculations
        /// </summary>
        public double AvgGradient_MPP
        {
            get => m_AvgGradient_MPP;
            set => m_AvgGradient_MPP = value;
        }
        /// <summary>
        /// Gets or sets the currently selected MPP calibration data
        /// Manages the active calibration bank for MPP mode operations
        /// </summary>
        public List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> MemBank_MPP
        {
            get => m_MemBank_Mpp;
            set => m_MemBank_Mpp = value;
        }
        /// <summary>
        /// Gets or sets the gradient calibration information for voltage conversion
        /// Contains calibration curves used for ADC sample to voltage conversion in C3 mode
        /// </summary>
        public Dictionary<int, Gradientinfo> Gradient
        {
            get => m_Gradient;
            set => m_Gradient = value;
        }

        public void DumpValues(string name)
        {
        }

        /// <Summary> Method called in case of Pause, Refresh, Real time Record and Stop </Summary>
        /// <Description>
        /// Method to get display series for Level 3 Buffer. There is separate method for Level 2, 1 and 0.
        /// </Description>
        /// <param name="inStartTime"></param>
        /// <param name="inEndTime"></param>
        /// <param name="numberOfPoints"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public ShortDisplayPoint GetPaddedDisplayPoints(double inStartTime, double inEndTime, int numberOfPoints, int channel)
        {
            ShortDisplayPoint shDispPoint = new ShortDisplayPoint();
            if (inStartTime > inEndTime)
                return shDispPoint;
            double _startTime = this.m_Buffer0.StartTime * CLOCK_TICK_TIME;
            double _endTime = this.m_Buffer0.EndTime * CLOCK_TICK_TIME;
            if (inEndTime <= 0)
                inEndTime = _endTime;
            int numberOfPointsInBuffer = numberOfPoints;
            int startPosition = 0; int stopPosition = numberOfPoints;
            // When the request differs from the whole L0 span, the window is widened by one
            // request width on each side, clamped to the L0 range, so the chart can pan without
            // refetching. Example: 1000 points over 2 s to 3 s widens to 1 s to 4 s at 1000 points
            // per second, giving 3000 points with start position 1000.
            if (_startTime != inStartTime || _endTime != inEndTime)
            {
                double _reqWindowSize = inEndTime - inStartTime;
                // A zero-width request makes this division infinite, and every later point count
                // derived from it becomes meaningless.
                double _ptsPerSec = numberOfPoints / _reqWindowSize;
                // This always equals the requested window width, because it multiplies by the rate
                // and then divides by it again.
                double _displBufferTimePeriod = numberOfPoints / _ptsPerSec;
                _startTime = inStartTime - _displBufferTimePeriod > _startTime ? inStartTime - _displBufferTimePeriod : _startTime;
                _endTime = inEndTime + _displBufferTimePeriod < _endTime ? inEndTime + _displBufferTimePeriod : _endTime;
                numberOfPointsInBuffer = (int)((_endTime - _startTime) * _ptsPerSec);
                startPosition = (int)(((inStartTime - _startTime) > 0 ? (inStartTime - _startTime) : 0) * _ptsPerSec);
                stopPosition = (int)((_endTime - _startTime) * _ptsPerSec);
            }


            ShortDisplayChunk dispData = new ShortDisplayChunk();
            long _lStartTime = (long)(_startTime / CLOCK_TICK_TIME);
            long _lEndTime = (long)(_endTime / CLOCK_TICK_TIME);
            long _lInPrimaryIndex = 0;

            // Buffers are tried from the coarsest to the finest: L2, then L1, then the file
            // buffer. A buffer answers with an empty chunk when it cannot cover the range, and the
            // next one is asked.
            dispData = m_Buffer2.GetDisplaySeries(_startTime, _endTime, numberOfPointsInBuffer, _lInPrimaryIndex);
            if (dispData.DisplayDataChunk.Count == 0)
            {
                dispData = m_Buffer1.GetDisplaySeries(_startTime, _endTime, numberOfPointsInBuffer, _lInPrimaryIndex);
                if (dispData.DisplayDataChunk.Count == 0)
                {
                    // The file buffer takes times in clock ticks, not seconds, so the tick values
                    // computed above are passed here.
                    dispData = m_Buffer0.GetDisplaySeries(_lStartTime, _lEndTime, numberOfPointsInBuffer);
                }
            }
            // Only a chunk with at least two samples is converted. A single sample is dropped and
            // an empty ShortDisplayPoint is returned.
            if (dispData.DisplayDataChunk.Count > 1)
            {
                double seriesStartTime = dispData.StartLongTime * CLOCK_TICK_TIME;
                double seriesEndTime = dispData.EndLongTime * CLOCK_TICK_TIME;
                double stepSize = (seriesEndTime - seriesStartTime) / dispData.DisplayDataChunk.Count;
                for (int index = 0; index < dispData.DisplayDataChunk.Count; index++)
                {
                    double dVal = 0;
                    dVal = ConvertToNominalValues(dispData.DisplayDataChunk[index], channel);
                    // NaN or infinite conversions are plotted as 0 so that a bad calibration never
                    // breaks the chart axis.
                    if (double.IsNaN(dVal) || double.IsInfinity(dVal))
                        dVal = 0;
                    double dspTime = seriesStartTime + stepSize * index;
                    shDispPoint.DisplayDataChunk.Add(dVal);

                }
                shDispPoint.AbsoluteStartTime = dispData.StartLongTime;
                shDispPoint.AbsoluteEndTime = dispData.EndLongTime;
                // The reported data range is the intersection of the request and what the buffer
                // returned, expressed in clock ticks.
                shDispPoint.StartDataLongTime = seriesStartTime > inStartTime ? (long)(seriesStartTime / CLOCK_TICK_TIME) : (long)(inStartTime / CLOCK_TICK_TIME);
                shDispPoint.EndDataLongTime = inEndTime < seriesEndTime ? (long)(inEndTime / CLOCK_TICK_TIME) : (long)(seriesEndTime / CLOCK_TICK_TIME);
                // Axis limits come from the L1 extremes, padded by half a unit before rounding
                // outward, so the trace never touches the frame.
                shDispPoint.YaxisMax = (int)Math.Ceiling(ConvertToNominalValues(m_Buffer1.YAxisMax, channel) + 0.5);
                shDispPoint.YaxisMin = (int)(Math.Floor(ConvertToNominalValues(m_Buffer1.YAxisMin, channel) - 0.5));
            }
            return shDispPoint;
        }
        public ShortDisplayPoint GetPaddedDisplayPointsPicoScope(double inStartTime, double inEndTime, int numberOfPoints)
        {
            ShortDisplayPoint shDispPoint = new ShortDisplayPoint();
            if (inStartTime > inEndTime)
                return shDispPoint;
            // A local tick time is used here, with the same value as CLOCK_TICK_TIME.
            double m_CountTickTime = 10e-9;
            double _startTime = this.m_Buffer0.StartTime * m_CountTickTime;
            double _endTime = this.m_Buffer0.EndTime * m_CountTickTime;

            ShortDisplayChunk dispData = new ShortDisplayChunk();
            long _lStartTime = (long)(_startTime / m_CountTickTime);
            long _lEndTime = (long)(_endTime / m_CountTickTime);
            int reqPoints = numberOfPoints;
            long _lInPrimaryIndex = 0;
            // This version always asks for the full L0 span, whatever window was requested.
            // inStartTime and inEndTime only clip the reported data range.
            dispData = m_Buffer2.GetDisplaySeries(_startTime, _endTime, reqPoints, _lInPrimaryIndex);
            if (dispData.DisplayDataChunk.Count == 0)
            {
                dispData = m_Buffer1.GetDisplaySeries(_startTime, _endTime, reqPoints, _lInPrimaryIndex);
                if (dispData.DisplayDataChunk.Count == 0)
                {
                    dispData = m_Buffer0.GetDisplaySeries(_lStartTime, _lEndTime, reqPoints);
                }
            }
            if (dispData.DisplayDataChunk.Count > 1)
            {
                double seriesStartTime = dispData.StartLongTime * m_CountTickTime;
                double seriesEndTime = dispData.EndLongTime * m_CountTickTime;
                double stepSize = (seriesEndTime - seriesStartTime) / dispData.DisplayDataChunk.Count;

                for (int index = 0; index < dispData.DisplayDataChunk.Count; index++)
                {
                    UInt64 intVal = dispData.DisplayDataChunk[index];

                    double sgChVal = 0;
                    // A raw value whose bits above bit 11 equal exactly 1 is read as negative: the
                    // low 12 bits give the magnitude. Example: 0x1064 gives -100, then -0.1. Any
                    // other high bits fall through to the positive branch.
                    if((intVal >> 12) == 1) 
                    {
                        sgChVal = -(long)(intVal & 0x0FFF);
                        sgChVal = sgChVal / 1000;
                    }
                    else
                    {
                        sgChVal = (intVal & 0x0FFF);
                        sgChVal = sgChVal /1000;
                    }
                    double dVal = sgChVal;

                    if (double.IsNaN(dVal) || double.IsInfinity(dVal))
                        dVal = 0;

                    double dspTime = seriesStartTime + stepSize * index;
                    shDispPoint.DisplayDataChunk.Add(dVal);
                }
                shDispPoint.AbsoluteStartTime = dispData.StartLongTime;
                shDispPoint.AbsoluteEndTime = dispData.EndLongTime;
                shDispPoint.StartDataLongTime = seriesStartTime > inStartTime ? (long)(seriesStartTime / m_CountTickTime) : (long)(inStartTime / m_CountTickTime);
                shDispPoint.EndDataLongTime = inEndTime < seriesEndTime ? (long)(inEndTime / m_CountTickTime) : (long)(seriesEndTime / m_CountTickTime);
                // Only the maximum is divided by 1000 here. The minimum is used as it stands.
                shDispPoint.YaxisMax = (int)(m_Buffer1.YAxisMax / 1000);
                shDispPoint.YaxisMin = (int)(m_Buffer1.YAxisMin);
           }
            return shDispPoint;
        }

        /// <Summary> Method called in case of Play</Summary>
        /// <Description>
        /// Method to get display series. Level 3 Buffer is not used by this method. 
        /// </Description>
        /// <param name="inStartTime"></param>
        /// <param name="inEndTime"></param>
        /// <param name="numberOfPoints"></param>
        /// <returns></returns>
        public List<BasePoint> GetDisplaySeries(double inStartTime, double inEndTime, int numberOfPoints)
        {
            double _startTime = inStartTime;
            double _endTime = inEndTime;
            long inPrimaryIndex = 0;
            List<BasePoint> series = new List<BasePoint>();
            if (inStartTime > inEndTime)
                return series;

            // When the same window is requested again and the cached series holds at least 10000
            // points, only the samples after the last cached timestamp are fetched and appended.
            // This avoids rebuilding a long play trace.
            if (m_PreviousStartTime == inStartTime && m_PreviousEndTime == inEndTime)
            {
                if (m_PreviousDisplayPoints.Count >= 10000)
                {
                    series = m_PreviousDisplayPoints;
                    if (series.Count > 2)
                    {
                        // The spacing of the first two cached points sets both the step for the
                        // new samples and the stride passed down to the buffers.
                        double diff = series[1].TimeStampInSeconds - series[0].TimeStampInSeconds;
                        inPrimaryIndex = (long)(diff / CLOCK_TICK_TIME);
                        _startTime = series[series.Count - 1].TimeStampInSeconds;
                        // EndTime is already in ticks, so this gives seconds, as in the clamp just
                        // below.
                        _endTime = EndTime * CLOCK_TICK_TIME;
                        numberOfPoints = (int)((_endTime - _startTime) / diff);
                    }
                    else
                    {
                        series.Clear();
                    }
                }
                else
                {
                    // When the cache is too small to extend, it is dropped and the full window is
                    // fetched again.
                    m_PreviousDisplayPoints.Clear();
                }
            }
            m_PreviousStartTime = inStartTime;
            m_PreviousEndTime = inEndTime;
            ShortDisplayChunk dispData = new ShortDisplayChunk();
            if (_endTime > EndTime * CLOCK_TICK_TIME)
                _endTime = EndTime * CLOCK_TICK_TIME;
            long _lStartTime = (long)(_startTime / CLOCK_TICK_TIME);
            long _lEndTime = (long)(_endTime / CLOCK_TICK_TIME);
            dispData = m_Buffer2.GetDisplaySeries(_startTime, _endTime, numberOfPoints, inPrimaryIndex);
            if (dispData.DisplayDataChunk.Count == 0)
            {
                dispData = m_Buffer1.GetDisplaySeries(_startTime, _endTime, numberOfPoints, inPrimaryIndex);
                if (dispData.DisplayDataChunk.Count == 0)
                {
                    dispData = m_Buffer0.GetDisplaySeries(_lStartTime, _lEndTime, numberOfPoints);
                }
            }
            if (dispData.DisplayDataChunk.Count > 1)
            {
                double seriesStartTime = dispData.StartLongTime * CLOCK_TICK_TIME;
                double seriesEndTime = dispData.EndLongTime * CLOCK_TICK_TIME;
                double stepSize = (seriesEndTime - seriesStartTime) / dispData.DisplayDataChunk.Count;
                for (int index = 0; index < dispData.DisplayDataChunk.Count; index++)
                {
                    double dVal = 0;
                    // Conversion depends on the application mode. Any mode not listed leaves the
                    // value at 0.
                    if (FWAppObj.FWHost.AppMode == AppModule.InVitroPlaque)
                    {
                        dVal = GetVoltageValue_C3(dispData.DisplayDataChunk[index]);
                    }
                    else if (FWAppObj.FWHost.AppMode == AppModule.InVitro ||
                        FWAppObj.FWHost.AppMode == AppModule.InVivoDensiometer)
                    {
                        dVal = GetVoltageValue_MPP(dispData.DisplayDataChunk[index]);
                    }

                    double dspTime = seriesStartTime + stepSize * index;
                    series.Add(new BasePoint(dspTime, dVal));

                }
            }
            // The series list itself is kept as the cache, so the caller shares it with the next
            // call.
            m_PreviousDisplayPoints = series;
            return series;
        }
        double GetVoltageValue_C3(ulong adcVal)
        {
            double samplePlotY;
            double tempGradient = 0;
            double dval = adcVal - this.Offset;

            // The first gradient band whose range holds the offset-corrected value is used. Bands
            // are half-open: start is inclusive and stop is exclusive.
            List<KeyValuePair<int, Gradientinfo>> Result = (from x in this.Gradient where dval >= x.Value.dStartVal && dval < x.Value.dStopVal select x).ToList();
            if (Result.Count > 0)
                tempGradient = Result[0].Value.Gradient;
            // When no band matches or the gradient is not positive, the value is clamped to the
            // first or last band by comparing the raw count. If no bands exist at all, a gradient
            // of 1 is used.
            if (tempGradient <= 0)
            {
                if (this.Gradient.Count > 0)
                {
                    if (adcVal <= this.Gradient.First().Value.dStartVal)
                        tempGradient = this.Gradient.First().Value.Gradient;
                    else if (adcVal >= this.Gradient.Last().Value.dStopVal)
                        tempGradient = this.Gradient.Last().Value.Gradient;
                }
                else
                    tempGradient = 1;
            }

            if (tempGradient != 0)
                samplePlotY = (double)(dval / tempGradient);
            else
                samplePlotY = (double)dval;

            if (Double.IsNaN(samplePlotY) || Double.IsInfinity(samplePlotY))
                samplePlotY = 0;

            return samplePlotY;
        }

        /// <summary>
        /// Converts ADC value to voltage using MPP calibration
        /// </summary>
        /// <param name="adcVal">The 12-bit ADC value from the data stream</param>
        /// <returns>Voltage value in microvolts</returns>
        double GetVoltageValue_MPP(ulong adcVal)
        {
            double samplePlotY;
            // A single average gradient is used for the whole range. A zero gradient leaves the
            // offset-corrected count unscaled.
            double dval = adcVal - this.Offset;
            if (this.AvgGradient_MPP != 0)
                samplePlotY = (double)(dval / this.AvgGradient_MPP);
            else
                samplePlotY = (double)dval;

            if (Double.IsNaN(samplePlotY) || Double.IsInfinity(samplePlotY))
                samplePlotY = 0;

            return samplePlotY;
        }

        /// <Summary></Summary>
        /// <returns></returns>
        public ShortDisplayPoint GetDisplayPoints(int channel)
        {
            ShortDisplayPoint sdp = new ShortDisplayPoint();
            try
            {
                sdp.AbsoluteStartTime = m_Buffer3.StartTime;
                sdp.StartDataLongTime = m_Buffer3.StartTime;
                sdp.EndDataLongTime = m_Buffer3.EndTime;
                // The displayed end is derived from the L3 size, interval and half the sample
                // multiplier, not from the last sample, so the axis keeps a fixed width while
                // filling.
                sdp.AbsoluteEndTime = (m_Buffer3.StartTime + (m_L3SIZE * m_Buffer3.SampleIntervel * (m_Buffer3.SampleMultiplier / 2)));
                sdp.YaxisMax = (int)Math.Ceiling(ConvertToNominalValues(m_Buffer3.YAxisMax, channel));
                sdp.YaxisMin = (int)(Math.Floor(ConvertToNominalValues(m_Buffer3.YAxisMin, channel)));
                // The lower axis limit from the buffer extremes is clamped at -15. It is
                // recomputed from the data below whenever at least two points exist.
                if (sdp.YaxisMin < -15)
                    sdp.YaxisMin = -15;
                ShortDisplayChunk dispData = m_Buffer3.GetDisplayPoints();
                if (dispData.DisplayDataChunk.Count > 1)
                {
                    double seriesStartTime = dispData.StartLongTime * CLOCK_TICK_TIME;
                    double seriesEndTime = dispData.EndLongTime * CLOCK_TICK_TIME;
                    double stepSize = (seriesEndTime - seriesStartTime) / dispData.DisplayDataChunk.Count;

                    for (int index = 0; index < dispData.DisplayDataChunk.Count; index++)
                    {
                        double dVal = 0;
                        dVal = ConvertToNominalValues(dispData.DisplayDataChunk[index], channel);
                        if (double.IsNaN(dVal) || double.IsInfinity(dVal))
                            dVal = 0;

                        double dspTime = seriesStartTime + stepSize * index;
                        sdp.DisplayDataChunk.Add(dVal);

                    }
                    sdp.YaxisMax = (int)Math.Ceiling(sdp.DisplayDataChunk.Max() + 0.5);
                    sdp.YaxisMin = (int)(Math.Floor(sdp.DisplayDataChunk.Min() - 0.5));
                }
                // Outside full-buffer mode, each limit is widened by one more unit on each side,
                // on top of any padding already applied.
                if (PlotHelper.IsFullBufferImplementation == false)
                {
                    sdp.YaxisMax = (int)Math.Ceiling(sdp.YaxisMax + 0.5);
                    sdp.YaxisMin = (int)(Math.Floor(sdp.YaxisMin - 0.5));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RealTime, ex.ToString());
            }

            return sdp;
        }

        double ConvertToNominalValues(UInt64 lsadcValue, int channelInd)
        {
            double amp = lsadcValue;
            if (FWAppObj.FWHost.AppMode == AppModule.InVitroPlaque)
            {
                double tempGradient = 0;
                double dval = lsadcValue - this.Offset;
                tempGradient = 0;
                // Unlike GetVoltageValue_C3, bands here are matched on the raw count. Each band
                // carries its own offset, and the gradient is scaled by 1000.
                List<KeyValuePair<int, Gradientinfo>> Result = (from x in this.Gradient where lsadcValue >= x.Value.dStartVal && lsadcValue < x.Value.dStopVal select x).ToList();
                double offsetVal = 0;
                if (Result.Count > 0)
                {
                    tempGradient = Result[0].Value.Gradient * 1000;
                    offsetVal = Result[0].Value.Offset;
                }
                if (tempGradient <= 0)
                {
                    if (this.Gradient.Count > 0)
                    {
                        if (lsadcValue <= this.Gradient.First().Value.dStartVal)
                        {
                            tempGradient = this.Gradient.First().Value.Gradient * 1000;
                            offsetVal = this.Gradient.First().Value.Offset;
                        }
                        else if (lsadcValue >= this.Gradient.Last().Value.dStopVal)
                        {
                            tempGradient = this.Gradient.Last().Value.Gradient * 1000;
                            offsetVal = this.Gradient.Last().Value.Offset;
                        }
                    }
                    else
                        tempGradient = 1;
                }

                // The band offset replaces the stream Offset, which is computed above but unused
                // in the result.
                dval = lsadcValue - offsetVal;

                if (tempGradient != 0)
                    amp = (double)(dval / tempGradient);
                else
                    amp = (double)dval;
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.InVitro)
            {
                // Channels 11 and 12 are scaled by 1/100 and not calibrated. Example: a count of
                // 250 gives 2.5.
                if (channelInd == 11 || channelInd == 12)
                    amp = lsadcValue / 100.0;
                else
                    amp = FWAppObj.FWHost.RTDataManager.Get_Decoded_ADC_Value_MultiSlop_Calculation(channelInd, (int)lsadcValue, true);
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.InVivoDensiometer || FWAppObj.FWHost.AppMode == AppModule.Users)
            {
                amp = FWAppObj.FWHost.RTDataManager.Get_Decoded_ADC_Value_MultiSlop_Calculation(channelInd, (int)lsadcValue, true);
            }
            else
            {

                if (channelInd == 11 || channelInd == 12)
                {
                    amp = lsadcValue / 100.0;
                }
                else
                {
                    // Fallback fixed scale for other modes. Example: a count of 10000 gives 3.829.
                    amp = (lsadcValue * 3.829) / 10000;
                }
            }
            return amp;
        }
        /// <summary>
        /// Gets the voltage value at a specific time using ADC value conversion
        /// </summary>
        /// <param name="time">Time in seconds for voltage calculation</param>
        /// <param name="ichnelno">Channel number for ADC type determination (11,12 for digital channels)</param>
        /// <returns>Calculated voltage value in V</returns>
        public double GetVoltageAtTime(double time, int ichnelno)
        {
            double dVal = 0;
            long longtimeval = (long)(time / CLOCK_TICK_TIME);
            double TempGradient = 0;
            double dTempOffsetVal = 0;

            // The sample is read from the file buffer at the tick nearest below the given time.
            ushort sdata = m_Buffer0.GetDataAtTime(longtimeval);

            // Channels 11 and 12 return the raw count unscaled. This differs from the 1/100
            // scaling used for display.
            if (ichnelno == 11 || ichnelno == 12)
                return sdata;

            double dval = sdata - this.Offset;
            List<KeyValuePair<int, Gradientinfo>> Result = (from x in this.Gradient where sdata >= x.Value.dStartVal && sdata < x.Value.dStopVal select x).ToList();
            
            if (Result.Count > 0)
            {
                TempGradient = Result[0].Value.Gradient * 1000;
                dTempOffsetVal = Result[0].Value.Offset;
            }
            if (TempGradient <= 0)
            {
                if (this.Gradient.Count > 0)
                {
                    // Out-of-band values below the offset use the first band, and values past the
                    // last band's stop use the last band. In-between gaps with a non-positive
                    // gradient keep the band's offset and are left unscaled.
                    if (dval <= 0)
                    {
                        TempGradient = this.Gradient.First().Value.Gradient * 1000;
                        dTempOffsetVal = this.Gradient.First().Value.Offset;
                    }
                    else if (dval >= this.Gradient.Last().Value.dStopVal)
                    {
                        TempGradient = this.Gradient.Last().Value.Gradient * 1000;
                        dTempOffsetVal = this.Gradient.Last().Value.Offset;
                    }
                }
                else
                    TempGradient = 1;
            }
            //using parameters slop *1000, offset 
            dval = sdata - dTempOffsetVal;
            
            if (TempGradient != 0)
                dVal = (double)(dval / TempGradient);
            else
                dVal = (double)dval;
            return dVal;
        }
        /// <summary>
        /// Gets the buffer index corresponding to a specific time
        /// </summary>
        /// <param name="time">Time in seconds to find index for</param>
        /// <returns>Buffer index for the specified time</returns>
        public int GetIndexFromTime(double time)
        {
            long longTimeVal = (long)(time / CLOCK_TICK_TIME);
            return m_Buffer0.GetIndexFromTime(longTimeVal);
        }
        /// <summary>
        /// Adds new waveform data to all buffer levels (L0, L1, L2, L3) for real-time acquisition
        /// Propagates the data to each buffer level for multi-resolution storage and display
        /// </summary>
        /// <param name="newData">List of new ADC data points to be added</param>
        /// <param name="sampleInterval">Sample interval in CLOCK_TICK_TIME units</param>
        /// <returns>Always returns true indicating successful data addition</returns>
        public bool AddData(List<ushort> newData, long sampleInterval)
        {
            bool bSucceeded = true;
            // The interval is kept in clock ticks, so the "msec" value of 1000 described on the
            // field does not apply here.
            SampleIntervel = sampleInterval;

            // Every level receives the same raw block. Each buffer applies its own decimation to
            // its size.
            m_Buffer0.AddData(newData, sampleInterval);
            m_Buffer1.AddData(newData, sampleInterval);
            m_Buffer2.AddData(newData, sampleInterval);
            m_Buffer3.AddData(newData, sampleInterval);
            return bSucceeded;
        }

        /// <summary>
        /// Gets or sets the raw waveform data file name for the underlying FileBuffer
        /// Manages the association with the binary file containing raw acquisition data
        /// </summary>
        public string RawFileName
        {
            get
            {
                return m_Buffer0.FileName;
            }
            set
            {
                m_Buffer0.FileName = value;
            }
        }
        /// <summary>
        /// Loads waveform trace data from a file for historical data viewing
        /// </summary>
        /// <param name="fileName">Full path to the waveform data file</param>
        /// <returns>True if trace data loaded successfully, false otherwise</returns>
        public bool LoadTrace(string fileName)
        {
            bool bSucceeded = false;
            if (File.Exists(fileName))
            {
                bSucceeded = m_Buffer0.LoadTrace(fileName);
            }
            return bSucceeded;
        }
        /// <summary>
        /// Loads PicoScope waveform trace data from a file for historical data viewing
        /// </summary>
        /// <param name="fileName">Full path to the PicoScope waveform data file</param>
        /// <returns>True if PicoScope trace data loaded successfully, false otherwise</returns>
        public bool LoadPicoScopeTrace(string fileName)
        {
            bool bSucceeded = false;
            if (File.Exists(fileName))
            {
                bSucceeded = m_Buffer0.LoadPicoScopeTrace(fileName);
            }
            return bSucceeded;
        }

        /// <summary>
        /// Reads complete waveform data from a binary file
        /// </summary>
        /// <param name="filename">Full path to the waveform data file</param>
        /// <returns>List of 16-bit ADC sample values read from the file</returns>
        public List<ushort> ReadCompleteData(string filename)
        { 
            byte[] buffer = new byte[1000];

            // The file is opened with ReadWrite sharing so that it can be read while the
            // acquisition is still writing to it.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                buffer = new byte[fs.Length];
                // A single Read call is assumed to fill the whole array.
                fs.Read(buffer, 0, buffer.Length);
            }

            // Samples are 16-bit in machine byte order. An odd trailing byte is dropped by the
            // division, and BlockCopy copies only the whole samples.
            ushort[] dataBuffer = new ushort[buffer.Length / 2];
            Buffer.BlockCopy(buffer, 0, dataBuffer, 0, dataBuffer.Length * 2);
            return dataBuffer.ToList();
        }
        /// <Summary> Method called in case of Save </Summary>
        /// <returns></returns>
        public bool Close()
        {
            bool bSucceeded = true;
            // The replay cache is cleared, so the next GetDisplaySeries call rebuilds its result
            // from scratch.
            m_PreviousDisplayPoints.Clear();
            m_PreviousEndTime = 0;
            m_PreviousStartTime = 0;
            // Only the file buffer is closed. The memory buffers keep their contents.
            m_Buffer0.Close();
            return bSucceeded;
        }
        /// <summary>
        /// The finalizer runs Dispose, which closes the file buffer again if Close or Dispose was
        /// not called.
        /// </summary>
        ~DataStream()
        {
            Dispose();
        }
        public void Dispose()
        {
            try
            {
                if (m_Buffer0 != null)
                {
                    m_Buffer0.Close();
                }
                // Finalization is suppressed only when closing succeeds. If it throws, the
                // finalizer may still run later.
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RealTime, "DataStream:Dispose: " + ex);
            }
        }
    }
}
