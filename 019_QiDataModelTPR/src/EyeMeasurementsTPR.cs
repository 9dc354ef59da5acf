/*
 * Turns a captured signal lane into per-bit spans and eye-diagram statistics. EyeSignalData's
 * constructor uses its flag to pick one of two bit-list builders, and each builder pairs edge
 * intervals into QIBitList entries. The Get_ methods then walk BitList against a caller-supplied
 * threshold and read DataChunkBuffer. They return either level samples (high and low) or crossing
 * positions (left and right). EyeVerticalMeasurements reduces level lists to means, spreads, eye
 * height and SNR, and EyeHorizontalMeasurements reduces crossing lists to mean crossing positions,
 * bit period and eye width; both compute everything in their constructors, so the lists must be
 * filled before either is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    /// <summary>
    /// Holds a lane and the bit spans derived from it; every Get_ method reads both BitList and
    /// QISignal.m_Signal.DataChunkBuffer, so the spans must have been built from this same lane.
    /// </summary>
    public class EyeSignalData
    {
        public QISignalLane QISignal = null;

        public double SampleingWindowStartFSK =7900;
        /// <summary>
        /// Sets the FSK split between short and long edge intervals: UpdateFSKBitList uses half of
        /// it plus 40, which is 296 with the default 512, in EdgeValue units; the value is read
        /// only when that builder runs, so changing it afterwards needs another call to
        /// UpdateFSKBitList.
        /// </summary>
        public double SampleFSKcycle = 512;

        public double dAvgBitInt = 0;
        public double dAvgBitInt_32Bits = 0;

        public double dMsgVoltMax = 0;
        public double dMsgVoltMin = 0;
        public double dMsgVoltMaxHys = 0;
        public double dMsgVoltMinHys = 0;
        public double dSampleInt = 0;

        public double dDataRate = 0;


        public List<QIBitList> BitList = null;

        public EyeVerticalMeasurements VerticalEyeMeas = null;
        public EyeHorizontalMeasurements HorizontalEyeMeas = null;

        public bool m_IsASKEyePlotting = false;
        /// <summary>
        /// BitList is built here, so the Get_ methods can be called straight after construction; in
        /// ASK mode a lane with no edges gives an empty BitList and empty outputs from every Get_
        /// method.
        /// </summary>
        public EyeSignalData(QISignalLane signal,bool IsASKEyePlotting)
        {
            QISignal = signal;
            BitList = new List<QIBitList>();
            m_IsASKEyePlotting = IsASKEyePlotting;
            // ASK mode uses a fixed 350 µs interval limit; otherwise the FSK builder is used, and
            // it compares raw EdgeValue differences.
            if (IsASKEyePlotting)
                UpdateBitList();
            else
                UpdateFSKBitList();
        }

        /// <summary>
        /// Rebuilds BitList from consecutive edge intervals, turning each into microseconds by
        /// multiplying the edge difference by SampleRate (seconds per sample, as the time math
        /// elsewhere in this class shows) and by 1e6. A short interval starts a pair, and the next
        /// interval closes it as one 1 bit spanning both; a long interval on its own gives a 0 bit.
        /// </summary>
        public void UpdateBitList()
        {
            BitList = new List<QIBitList>();
            bool bFirstFlag = false;
            double dFirstBitStart = 0;

            if (QISignal != null)
            {
                for (int i = 0; i < QISignal.m_EdgeArray.Count - 1; i++)
                {

                    double IntinUSec = (QISignal.m_EdgeArray[i + 1].EdgeValue - QISignal.m_EdgeArray[i].EdgeValue) * QISignal.m_Signal.SampleRate * Math.Pow(10, 6);

                    // Example with SampleRate 1e-6 and edges at 0, 250, 500, 1000: the 250 µs
                    // interval sets the flag and remembers 0, the next interval is paired whatever
                    // its length and gives a 1 bit from 0 to 500, and the 500 µs interval then
                    // gives a 0 bit from 500 to 1000.
                    if (IntinUSec < 350 || bFirstFlag)
                    {
                        bFirstFlag = !bFirstFlag;
                        if (bFirstFlag == false)
                            BitList.Add(new QIBitList(1, dFirstBitStart, QISignal.m_EdgeArray[i + 1].EdgeValue, QISignal.m_Signal.SampleRate));
                        else
                            dFirstBitStart = QISignal.m_EdgeArray[i].EdgeValue;
                    }
                    else
                    {
                        bFirstFlag = false;
                        // A long interval at i == 0 adds no bit, so the first 0 bit can only start
                        // from the second edge.
                        if (i != 0)
                            BitList.Add(new QIBitList(0, QISignal.m_EdgeArray[i].EdgeValue, QISignal.m_EdgeArray[i + 1].EdgeValue, QISignal.m_Signal.SampleRate));
                    }
                }
            }
        }

        /// <summary>
        /// For each bit, averages the samples within 8 of its quarter point (clipped to the bit's
        /// own range) and puts that average in SHi if it is at or above Yth, otherwise in SLo, so
        /// each bit adds at most one value.
        /// </summary>
        public bool Get_SHi_SLo(double Yth,out List<double> SHi, out List<double> SLo)
        {
            bool m_Result = false;
            SHi = new List<double>();
            SLo = new List<double>();

            QISignalLane msg = QISignal;
            if (BitList.Count > 0)
            {
                foreach (QIBitList bitdata in BitList)
                {
                    

                    List<double> SHiBuff = new List<double>();
                    List<double> SLoBuff = new List<double>();

                    int start = (int)bitdata.StartBitIndex;
                    int end = (int)bitdata.StopBitIndex;
                    int Margin = 8;
                    // Integer division: start 100 and end 500 give n1 = 200, so samples 192 to 207
                    // are averaged.
                    int n1 = (start + ((end - start) / 4));
                    int n2 = ((start +(3* (end - start)) / 4));
                    for (int j = start; j < end; j++)
                    {
                        if (j >= (n1) - Margin && j < (n1) + Margin)
                        {
                            SHiBuff.Add(msg.m_Signal.DataChunkBuffer[j]);
                        }
                    }

                    if (SHiBuff.Count > 0)
                    {
                        if ((SHiBuff.Average()) >= Yth)
                            SHi.Add(SHiBuff.Average());
                        else
                            SLo.Add(SHiBuff.Average());
                    }

                    if (SLoBuff.Count > 0)
                    {
                        if ((SLoBuff.Average()) >= Yth)
                            SHi.Add(SLoBuff.Average());
                        else
                            SLo.Add(SLoBuff.Average());
                    }
                }
            }

            return m_Result;
        }


        /// <summary>
        /// Per bit, records at most one crossing time in each half. S1 gets the first sample in the
        /// first half that is at the bit's expected level (at or above Yth for a 1, below it for a
        /// 0), and S2 gets the first sample in the second half that is off that level. Times are in
        /// seconds, from j * SampleRate.
        /// </summary>
        public bool Get_SLeft_SRight(double Yth,out List<double> S1, out List<double> S2)
        {
            bool m_Result = false;
            S1 = new List<double>();
            S2 = new List<double>();
            QISignalLane msg = QISignal;
            
            if (BitList.Count > 0)
            {
                foreach (QIBitList bitdata in BitList)
                {
                    List<double> SBuff = new List<double>();
                    //eye measurement in between start & stop bit
                    //get centre point
                    double BitCentre = (bitdata.StartBitTime_s + bitdata.StopBitTime_s) / 2;

                    bool bFirstDetected = true;
                    bool bSecondDetected = true;

                    // The scan restarts at sample 1 for every bit and breaks once past the bit's
                    // stop time; j starts at 1 because each crossing time also uses sample j - 1.
                    for (int j = 1; j < msg.m_Signal.ChunkLength; j++)
                    {
                        double BitTime = (j * msg.m_Signal.SampleRate);
                        if (BitTime > bitdata.StopBitTime_s)
                        {
                            break;
                        }

                        if (BitTime > bitdata.StartBitTime_s && BitTime < bitdata.StopBitTime_s)
                        {
                            if (BitTime < BitCentre)
                            {
                                if (bitdata.BitValue == 1)
                                {
                                    if(msg.m_Signal.DataChunkBuffer[j] >= Yth)
                                        if (bFirstDetected)
                                        {
                                            // The crossing time is the midpoint of samples j - 1
                                            // and j: with SampleRate 1e-6 and j = 101 it is
                                            // 100.5e-6 s.
                                            double dTime = (BitTime + ((j - 1) * msg.m_Signal.SampleRate)) / 2;
                                            S1.Add(dTime);
                                            bFirstDetected = false;
                                        }

                                }
                                else
                                {
                                    if (msg.m_Signal.DataChunkBuffer[j] < Yth)
                                        if (bFirstDetected)
                                        {
                                            double dTime = (BitTime + ((j - 1) * msg.m_Signal.SampleRate)) / 2;
                                            S1.Add(dTime);
                                            bFirstDetected = false;
                                        }
                                }
                            }
                            else
                            {
                                if (bitdata.BitValue == 1)
                                {
                                    if (msg.m_Signal.DataChunkBuffer[j] < Yth)
                                        if (bSecondDetected)
                                        {
                                            double dTime = (BitTime + ((j - 1) * msg.m_Signal.SampleRate)) / 2;
                                            S2.Add(dTime);
                                            bSecondDetected = false;
                                        }
                                }
                                else
                                {
                                    if (msg.m_Signal.DataChunkBuffer[j] >= Yth)
                                        if (bSecondDetected)
                                        {
                                            double dTime = (BitTime + ((j - 1) * msg.m_Signal.SampleRate)) / 2;
                                            S2.Add(dTime);
                                            bSecondDetected = false;
                                        }
                                }
                            }
                        }
                    }
                }
            }

            return m_Result;
        }

        /// <summary>
        /// Pairs intervals the same way as UpdateBitList, but the intervals stay in EdgeValue units
        /// and the short/long limit is HalfOfSampleWindow rather than 350 µs.
        /// </summary>
        public void UpdateFSKBitList()
        {
            BitList = new List<QIBitList>();
            bool bFirstFlag = false;
            double dFirstBitStart = 0;

            if (QISignal != null)
            {
                int HalfOfSampleWindow = (int)(SampleFSKcycle / 2);
                HalfOfSampleWindow = HalfOfSampleWindow + 40;
                int j = 0;
                // When the first edge is falling, pairing starts at the second edge; i then never
                // equals 0, so a long first interval does give a 0 bit. An empty edge array makes
                // First() throw InvalidOperationException.
                if (QISignal.m_EdgeArray.First().Type == AppFrameWork.EdgeType.FALLING)
                    j = 1;
                for (int i = j; i < QISignal.m_EdgeArray.Count - 1; i++)
                {

                    double IntinUSec = (QISignal.m_EdgeArray[i + 1].EdgeValue - QISignal.m_EdgeArray[i].EdgeValue) ;

                    if ((IntinUSec < HalfOfSampleWindow|| bFirstFlag))
                    {
                        bFirstFlag = !bFirstFlag;
                        if (bFirstFlag == false)
                            BitList.Add(new QIBitList(1, dFirstBitStart, QISignal.m_EdgeArray[i + 1].EdgeValue, QISignal.m_Signal.SampleRate));
                        else
                            dFirstBitStart = QISignal.m_EdgeArray[i].EdgeValue;
                    }
                    else
                    {

                        bFirstFlag = false;
                        if (i != 0)
                            BitList.Add(new QIBitList(0, QISignal.m_EdgeArray[i].EdgeValue, QISignal.m_EdgeArray[i + 1].EdgeValue, QISignal.m_Signal.SampleRate));

                    }

                }
            }
        }


        /// <summary>
        /// Takes the 16 samples centred on each bit's midpoint and splits them by Yth. The mean of
        /// the high samples goes to SHi and the mean of the low ones to SLo, so one bit can add to
        /// both lists or to only one. Example: start 1000 and end 1600 give SampsPick 300, so
        /// samples 1292 to 1307 are used.
        /// </summary>
        public bool Get_SHi_SLo_FSK(double Yth, out List<double> SHi, out List<double> SLo)
        {
            bool m_Result = false;
            SHi = new List<double>();
            SLo = new List<double>();

            QISignalLane msg = QISignal;
            if (BitList.Count > 0)
            {
                foreach (QIBitList bitdata in BitList)
                {
                    List<double> SHiBuff = new List<double>();
                    List<double> SLoBuff = new List<double>();

                    int start = (int)bitdata.StartBitIndex;
                    int end = (int)bitdata.StopBitIndex;
                    int SampsPick = (end - start) / 2;
                    int n1 = start + SampsPick-8 ;
                    for (int j = n1; j < start + SampsPick + 8; j++)
                    {
                        if (msg.m_Signal.DataChunkBuffer[j] >= Yth)
                        {
                            SHiBuff.Add(msg.m_Signal.DataChunkBuffer[j]);
                        }
                        else if(msg.m_Signal.DataChunkBuffer[j] < Yth)
                            SLoBuff.Add(msg.m_Signal.DataChunkBuffer[j]);
                    }
                    if (SHiBuff.Count > 0)
                    {
                            SHi.Add(SHiBuff.Average());
                    }

                    if (SLoBuff.Count > 0)
                        SLo.Add(SLoBuff.Average());
                }
            }

            return m_Result;
        }

        /// <summary>
        /// Finds, per bit, the sample index of the first threshold crossing near the start (S1) and
        /// near the stop (S2). The first sample of each search sets the direction: if it is at or
        /// above Yth the search waits for a value at or below Yth, otherwise for one at or above.
        /// Each list gets at most one index per bit, and none when the range holds no crossing.
        /// </summary>
        public bool Get_SLeft_SRight_FSK(double Yth, out List<double> S1, out List<double> S2)
        {
            bool m_Result = false;
            S1 = new List<double>();
            S2 = new List<double>();
            QISignalLane msg = QISignal;

            if (BitList.Count > 0)
            {
                foreach (QIBitList bitdata in BitList)
                {
                    double Margin = 20;
                    List<double> SBuff = new List<double>();
                    //eye measurement in between start & stop bit
                    int StopStrtIntervalsPts = (int)(bitdata.StopBitIndex - bitdata.StartBitIndex)/4;
                    // The stop search starts a quarter bit before StopBitIndex.
                    int Lines = (int)( bitdata.StopBitIndex-StopStrtIntervalsPts);

                    bool bFirstDetected = true;

                    // Start 1000 and stop 1600 give a quarter of 150, so this search covers 980 to
                    // 1149, and the second one, from Lines = 1450, covers 1450 to 1619.
                    for (int j = (int)(bitdata.StartBitIndex - Margin); j < (bitdata.StartBitIndex + StopStrtIntervalsPts); j++)
                    {
                        // The first sample only sets the direction; it can itself be recorded only
                        // if it equals Yth exactly.
                        if(j==(int)(bitdata.StartBitIndex - Margin))
                        {
                            if (msg.m_Signal.DataChunkBuffer[j] >= Yth)
                                bFirstDetected = false;
                        }

                        if (bFirstDetected)
                        {
                            if (msg.m_Signal.DataChunkBuffer[j] >= Yth)
                            {
                                S1.Add(j);
                                break;
                            }
                        }
                        else
                        {
                            if (msg.m_Signal.DataChunkBuffer[j] <= Yth)
                            {
                                S1.Add(j);
                                break;
                            }
                        }
                    }


                    // Reset so that the stop-side search sets its own direction from its own first
                    // sample.
                    bFirstDetected = true;
                    for (int j = Lines; j < (bitdata.StopBitIndex+Margin); j++)
                    {
                        if (j == Lines)
                        {
                            if (msg.m_Signal.DataChunkBuffer[j] >= Yth)
                                bFirstDetected = false; 
                        }

                        if (bFirstDetected)
                        {
                            if (msg.m_Signal.DataChunkBuffer[j] >= Yth)
                            {
                                S2.Add(j);
                                break;
                            }
                        }
                        else
                        {
                            if (msg.m_Signal.DataChunkBuffer[j] <= Yth)
                            {
                                S2.Add(j);
                                break;
                            }
                        }
                    }
                }
            }

            return m_Result;
        }

        public QISignalLane GetSignalData()
        {
            return QISignal;
        }
        
    }

    /// <summary>
    /// Computes the vertical eye figures once, in the constructor. uHi or uLo stays -1 when its
    /// list is empty, and the later figures are still computed with that -1.
    /// </summary>
    public class EyeVerticalMeasurements
    {
        public double SamplingWindowStartTime = .000075;
        public double SamplingWindowInterval = 9.999999999999999e-05;
        public double Yth = -1;

        public List<double> SHi = null;
        public List<double> SLo = null;

        public double uHi = -1;
        public double uLo = -1;
        public double SigmaHi = -1;
        public double SigmaLo = -1;

        public double EyeAmplitude = -1;
        public double EyeHeight = -1;

        public double SNR_Ratio = -1;
        public double SNR = -1;

        /// <summary>
        /// The int window arguments replace the fractional defaults. The yth argument is
        /// overwritten at once by UpdateEyeParameters with the midpoint of the two means.
        /// </summary>
        public EyeVerticalMeasurements(int samplingwindow,int samplinginterval, double yth, List<double> Shi, List<double> Sho)
        {
            SamplingWindowStartTime = samplingwindow;
            SamplingWindowInterval = samplinginterval;
            Yth = yth;
            SHi = Shi;
            SLo = Sho;


            uHi = -1;
            uLo = -1;
            SigmaHi = -1;
            SigmaLo = -1;

            EyeAmplitude = -1;
            EyeHeight = -1;

            SNR_Ratio = -1;
            SNR = -1;
            UpdateEyeParameters();
        }

        /// <summary>
        /// Example: uHi 2.0, uLo 0.5 and both sigmas 0.05 give amplitude 1.5, height 1.5 - 0.3 =
        /// 1.2, ratio 15 and SNR of about 23.5 dB. A non-zero amplitude over zero total sigma gives
        /// infinity through double division rather than an exception.
        /// </summary>
        public void UpdateEyeParameters()
        {
            try
            {
                if (SHi.Count > 0)
                    uHi = SHi.Average();
                if (SLo.Count > 0)
                    uLo = SLo.Average();

                Yth = (uHi + uLo) / 2;

                SigmaHi = ModuleHelperTPR.GetStandardDeviation(SHi);
                SigmaLo = ModuleHelperTPR.GetStandardDeviation(SLo);

                EyeAmplitude = uHi - uLo;
                EyeHeight = (uHi - uLo) - 3 * (SigmaHi + SigmaLo);

                SNR_Ratio = (uHi - uLo) / (SigmaHi + SigmaLo);
                SNR = 20 * Math.Log10(SNR_Ratio);
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a null list, is only logged; fields computed
                // before it keep their new values and the rest stay at -1.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Logger, "EyeVerticalMeasurements : UpdateEyeParameters : " + ex);
            }
        }


    }

    /// <summary>
    /// Reduces crossing lists to a bit period and eye width. The units follow whatever S1 and S2
    /// hold, seconds or sample indices.
    /// </summary>
    public class EyeHorizontalMeasurements
    {
        public double Yth = -1;
        public List<double> S1 = null;
        public List<double> S2 = null;
        public double ut1 = -1;
        public double ut2 = -1;
        public double Sigmat1 = -1;
        public double Sigmat2 = -1;
        public double BitPeriod = -1;
        public double Fclk = -1;
        public double EyeWidth = -1;

        public EyeHorizontalMeasurements(double yth, List<double> s1, List<double> s2)
        {
            Yth = yth;
            S1 = s1;
            S2 = s2;

            ut1 = -1;
            ut2 = -1;

            Sigmat1 = -1;
            Sigmat2 = -1;

            BitPeriod = -1;
            Fclk = -1;
            EyeWidth = -1;

            UpdateEyeParameters();
        }

        /// <summary>
        /// Example: ut1 10e-6 s, ut2 510e-6 s and both sigmas 5e-6 give BitPeriod 500e-6, Fclk 1 /
        /// 1e-3 = 1000 Hz and EyeWidth 500e-6 - 30e-6 = 470e-6. Average throws on an empty list, so
        /// an empty S1 leaves every figure at -1 and an empty S2 leaves all but ut1.
        /// </summary>
        public void UpdateEyeParameters()
        {
            try
            {
                ut1 = S1.Average();
                ut2 = S2.Average();

                Sigmat1 = ModuleHelperTPR.GetStandardDeviation(S1);
                Sigmat2 = ModuleHelperTPR.GetStandardDeviation(S2);

                BitPeriod = ut2 - ut1;
                Fclk = 1 / (2 * (ut2 - ut1));
                EyeWidth = (ut2 - ut1) - 3 * (Sigmat2 + Sigmat1);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Logger, "EyeHorizontalMeasurements : UpdateEyeParameters : " + ex);
            }
        }
    }
}
