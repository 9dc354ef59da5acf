/*
 * Turns one captured signal lane into a list of decoded bits and then into eye-diagram statistics.
 * EyeSignalData decodes bits from the lane's edge times as soon as it is built, picking the ASK or
 * FSK decoder from the constructor flag, and keeps them in BitList. Get_SHi_SLo and
 * Get_SLeft_SRight then read BitList and the lane's sample buffer to gather one level per bit and
 * the threshold crossing times on each side of each bit. Those lists have the shape that
 * EyeVerticalMeasurements and EyeHorizontalMeasurements take, and both classes compute all their
 * results inside their constructors. With an empty BitList both collectors return empty lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra
{
    public class EyeSignalData
    {
        public QISignalLane QISignal;
        /// <summary>
        /// Offset from each bit's start to the level-sampling window used by Get_SHi_SLo. The
        /// window then runs for a further 100e-6, so it covers 75e-6 to 175e-6 after the bit start.
        /// </summary>
        public double SampleingWindowStart = 75 * 1e-6;
        public double dAvgBitInt = 0;
        public double dAvgBitInt_32Bits = 0;
        public double dMsgVoltMax = 0;
        public double dMsgVoltMin = 0;
        public double dMsgVoltMaxHys = 0;
        public double dMsgVoltMinHys = 0;
        public double dSampleInt = 0;
        public double dDataRate = 0;
        /// <summary>
        /// The update methods replace this with a new list rather than clearing it, so a caller
        /// holding the old reference keeps the old bits.
        /// </summary>
        public List<QIBitList> BitList;
        public EyeVerticalMeasurements VerticalEyeMeas = null;
        public EyeHorizontalMeasurements HorizontalEyeMeas = null;
        public bool m_IsASKEyePlotting = false;

        /// <summary>
        /// Decoding happens here, so BitList is ready as soon as the object exists. A null signal
        /// leaves BitList empty instead of throwing, because both decoders check for null.
        /// </summary>
        public EyeSignalData(QISignalLane signal, bool IsASKEyePlotting)
        {
            QISignal = signal;

            BitList = new List<QIBitList>();
            m_IsASKEyePlotting = IsASKEyePlotting;
            if (IsASKEyePlotting)
                UpdateBitList();
            else
                UpdateFSKBitList();
        }

        /// <summary>
        /// Pairs up neighbouring edges into ASK bits. Each gap is scaled by SampleRate and 1e6 and
        /// compared with 350. A short gap opens a 1 bit at edge n, and the next gap, whatever its
        /// length, closes it at edge n + 1. A gap of 350 or more with no bit open gives a 0 bit
        /// spanning that gap. Example: gaps of 250, 250 and 500 give a 1 from edge 0 to edge 2,
        /// then a 0 from edge 2 to edge 3.
        /// </summary>
        public void UpdateBitList()
        {
            BitList = new List<QIBitList>();

            // Stays true while a 1 bit is open and waiting for its closing edge, which forces the
            // next gap into the 1 branch.
            bool isNegativeEdge = false;
            double BitStart_t = 0.0;

            if (QISignal != null)
            {

                // Count - 1 keeps n + 1 in range. With fewer than two edges the loop does not run
                // and BitList stays empty.
                for (int n = 0; n < QISignal.m_EdgeArray.Count - 1; n++)
                {
                    double dTime = (QISignal.m_EdgeArray[n + 1].EdgeValue - QISignal.m_EdgeArray[n].EdgeValue) * QISignal.m_Signal.SampleRate * 1000000;

                    if (dTime < 350 || isNegativeEdge)
                    {
                        isNegativeEdge = !isNegativeEdge;
                        if (!isNegativeEdge)
                        {
                            BitList.Add(new QIBitList(1, BitStart_t, QISignal.m_EdgeArray[n + 1].EdgeValue, QISignal.m_Signal.SampleRate));
                        }
                        else
                        {
                            BitStart_t = QISignal.m_EdgeArray[n].EdgeValue;
                        }
                    }
                    else
                    {
                        isNegativeEdge = false;

                        // A long gap at n == 0 produces no bit, so no 0 bit is ever made from the
                        // gap between edge 0 and edge 1.
                        if (n != 0)
                            BitList.Add(new QIBitList(0, QISignal.m_EdgeArray[n].EdgeValue, QISignal.m_EdgeArray[n + 1].EdgeValue, QISignal.m_Signal.SampleRate));
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same pairing as UpdateBitList, but the gap is the raw difference of EdgeValue,
        /// without SampleRate or 1e6 scaling, and the short-gap limit is 75. Example: edges at 0,
        /// 40, 80 and 200 give a 1 from 0 to 80, then a 0 from 80 to 200.
        /// </summary>
        public void UpdateFSKBitList()
        {
            BitList = new List<QIBitList>();

            bool isNegativeEdge = false;
            double BitStart_t = 0.0;

            if (QISignal != null)
            {
                for (int n = 0; n < QISignal.m_EdgeArray.Count - 1; n++)
                {
                    double dTime = (QISignal.m_EdgeArray[n + 1].EdgeValue - QISignal.m_EdgeArray[n].EdgeValue);

                    if (dTime < 75 || isNegativeEdge)
                    {
                        isNegativeEdge = !isNegativeEdge;

                        if (!isNegativeEdge)
                        {
                            BitList.Add(new QIBitList(1, BitStart_t, QISignal.m_EdgeArray[n + 1].EdgeValue, QISignal.m_Signal.SampleRate));
                        }
                        else
                        {
                            BitStart_t = QISignal.m_EdgeArray[n].EdgeValue;
                        }
                    }
                    else
                    {
                        isNegativeEdge = false;

                        if (n != 0)
                            BitList.Add(new QIBitList(0, QISignal.m_EdgeArray[n].EdgeValue, QISignal.m_EdgeArray[n + 1].EdgeValue, QISignal.m_Signal.SampleRate));
                    }
                }
            }
        }

        /// <summary>
        /// Collects one mean level per bit. For each bit it averages the samples that fall inside
        /// the sampling window and lie on the bit's side of Yth (at or above for a 1, below for a
        /// 0). It adds that mean to SHi for a 1 or to SLo for a 0. A bit with no such sample adds
        /// nothing, so SHi and SLo can be shorter than the counts of 1 and 0 bits. The return value
        /// is false on every path; results come back only through the out lists.
        /// </summary>
        public bool Get_SHi_SLo(double Yth, out List<double> SHi, out List<double> SLo)
        {
            bool rval = false;

            SHi = new List<double>();
            SLo = new List<double>();

            QISignalLane signal = QISignal;

            if (BitList.Count > 0)
            {
                foreach (QIBitList l in BitList)
                {
                    List<double> N = new List<double>();

                    // The loop covers indices from StartBitIndex up to but not including
                    // StopBitIndex; the int casts drop any fraction.
                    int stopIndex = (int)l.StopBitIndex;

                    // Each index n maps to the time n * SampleRate, which is compared with bit
                    // times in seconds, so SampleRate serves here as the spacing between samples.
                    for (int n = (int)l.StartBitIndex; n < stopIndex; n++)
                    {
                        // The window opens SampleingWindowStart after the bit start; its end adds
                        // 100 microseconds to that, in seconds like the start.
                        if (n * signal.m_Signal.SampleRate >= (l.StartBitTime_s + SampleingWindowStart) &&
                            n * signal.m_Signal.SampleRate <= (l.StartBitTime_s + (SampleingWindowStart + 100 * 1e-6)))
                        {
                            if (l.BitValue == 1)
                            {
                                if (signal.m_Signal.DataChunkBuffer[n] >= Yth)
                                {
                                    N.Add(signal.m_Signal.DataChunkBuffer[n]);
                                }
                            }
                            else
                            {
                                if (signal.m_Signal.DataChunkBuffer[n] < Yth)
                                {
                                    N.Add(signal.m_Signal.DataChunkBuffer[n]);
                                }
                            }
                        }
                    }

                    // Averaging per bit first means each bit counts once in SHi or SLo, no matter
                    // how many of its samples fell in the window.
                    if (N.Count > 0)
                    {
                        if (l.BitValue == 1)
                            SHi.Add(N.Average());
                        else
                            SLo.Add(N.Average());
                    }
                }
            }

            return rval;
        }

        /// <summary>
        /// Finds where the signal crosses Yth on each side of every bit. In the half before the
        /// bit's midpoint, the first sample that has reached the bit's level (at or above Yth for a
        /// 1, below for a 0) gives an S1 entry. In the half after it, the first sample that has
        /// left that level gives an S2 entry. Each bit adds at most one value to each list, so S1
        /// and S2 can differ in length. The return value is false on every path.
        /// </summary>
        public bool Get_SLeft_SRight(double Yth, out List<double> S1, out List<double> S2)
        {

            bool rval = false;
            S1 = new List<double>();
            S2 = new List<double>();

            QISignalLane signal = QISignal;

            if (BitList.Count > 0)
            {
                foreach (var bit in BitList)
                {
                    double xmid = (bit.StartBitTime_s + bit.StopBitTime_s) / 2;
                    // These flags are cleared after the first hit, so only the earliest crossing
                    // in each half is kept.
                    bool isFoundLeft = true;
                    bool isFoundRight = true;

                    // Starting at 1 keeps n - 1 a valid index. The scan starts from the buffer's
                    // beginning for every bit and stops once it passes the bit's stop time, so
                    // later bits take longer to scan.
                    for (int n = 1; n < signal.m_Signal.ChunkLength; n++)
                    {
                        double currDisplayPoint = n * signal.m_Signal.SampleRate;

                        if (currDisplayPoint > bit.StopBitTime_s)
                            break;

                        // Strict bounds leave out samples that land exactly on the bit's start or
                        // stop time.
                        if (currDisplayPoint > bit.StartBitTime_s && currDisplayPoint < bit.StopBitTime_s)
                        {
                            if (currDisplayPoint < xmid)
                            {
                                if (bit.BitValue == 1)
                                {
                                    if (signal.m_Signal.DataChunkBuffer[n] >= Yth)
                                        if (isFoundLeft)
                                        {
                                            // The crossing time is the midpoint between this
                                            // sample and the one before it. With SampleRate 1e-6
                                            // and n = 101, xval = (101e-6 + 100e-6) / 2 =
                                            // 100.5e-6.
                                            double xval = (currDisplayPoint + (n - 1) * signal.m_Signal.SampleRate) / 2;
                                            S1.Add(xval);
                                            isFoundLeft = false;
                                        }
                                }
                                else
                                {
                                    if (signal.m_Signal.DataChunkBuffer[n] < Yth)
                                        if (isFoundLeft)
                                        {
                                            double xval = (currDisplayPoint + (n - 1) * signal.m_Signal.SampleRate) / 2;
                                            S1.Add(xval);
                                            isFoundLeft = false;
                                        }
                                }
                            }
                            else
                            {
                                if (bit.BitValue == 1)
                                {
                                    if (signal.m_Signal.DataChunkBuffer[n] < Yth)
                                        if (isFoundRight)
                                        {
                                            double xval = (currDisplayPoint + (n - 1) * signal.m_Signal.SampleRate) / 2;
                                            S2.Add(xval);
                                            isFoundRight = false;
                                        }
                                }
                                else
                                {
                                    if (signal.m_Signal.DataChunkBuffer[n] >= Yth)
                                        if (isFoundRight)
                                        {
                                            double xval = (currDisplayPoint + (n - 1) * signal.m_Signal.SampleRate) / 2;
                                            S2.Add(xval);
                                            isFoundRight = false;
                                        }
                                }
                            }
                        }
                    }
                }
            }

            return rval;
        }

        public QISignalLane GetSignalData()
        {
            return QISignal;
        }
    }

    /// <summary>
    /// Computes vertical eye figures from per-bit levels. SHi and SLo are held by reference and
    /// every result is computed once in the constructor, so if the lists change,
    /// UpdateEyeParameters must be called again.
    /// </summary>
    public class EyeVerticalMeasurements
    {
        /// <summary>
        /// The constructor replaces these initial values with 75.0 and 100.0.
        /// </summary>
        public double SamplingWindowStartTime = 75e-6;
        public double SamplingWindowInterval = 100 * 1e-6;

        public double Yth = -1;
        public List<double> SHi = null;
        public List<double> SLo = null;

        /// <summary>
        /// These stay at -1 until UpdateEyeParameters runs. uHi and uLo stay at -1 if their list is
        /// empty.
        /// </summary>
        public double uHi = -1;
        public double uLo = -1;
        public double SigmaHi = -1;
        public double SigmaLo = -1;
        public double EyeAmplitude = -1;
        public double EyeHeight = -1;
        public double SNR_Ratio = -1;
        public double SNR = -1;

        /// <summary>
        /// Shi and Sho are stored as given, not copied, and must be non-null. The yth argument is
        /// stored, but UpdateEyeParameters then replaces Yth with the midpoint of the two means.
        /// </summary>
        public EyeVerticalMeasurements(double yth, List<double> Shi, List<double> Sho)
        {
            this.SamplingWindowStartTime = 75.0;
            this.SamplingWindowInterval = 100.0;
            this.Yth = yth;
            this.SHi = Shi;
            this.SLo = Sho;

            this.uHi = -1;
            this.uLo = -1;
            this.SigmaHi = -1;
            this.SigmaLo = -1;
            this.EyeAmplitude = -1;
            this.EyeHeight = -1;
            this.SNR_Ratio = -1;
            this.SNR = -1;

            UpdateEyeParameters();
        }

        /// <summary>
        /// The means come first because Yth, EyeAmplitude, EyeHeight and both SNR figures are built
        /// from them. Example: uHi 2.0, uLo 0.4, SigmaHi 0.1 and SigmaLo 0.05 give Yth 1.2,
        /// EyeAmplitude 1.6, EyeHeight 1.6 - 0.45 = 1.15, SNR_Ratio 1.6 / 0.15 ≈ 10.67 and SNR =
        /// 20·log10(10.67) ≈ 20.6.
        /// </summary>
        public void UpdateEyeParameters()
        {
            if (this.SHi.Count > 0)
                this.uHi = this.SHi.Average();

            if (this.SLo.Count > 0)
                this.uLo = this.SLo.Average();

            // If one list was empty, its mean is still -1, and that -1 flows into Yth and every
            // figure after it.
            this.Yth = (this.uHi + this.uLo) / 2;
            this.SigmaHi = ModuleHelperTPT.GetStandardDeviation(SHi);
            this.SigmaLo = ModuleHelperTPT.GetStandardDeviation(SLo);

            this.EyeAmplitude = uHi - uLo;
            this.EyeHeight = (uHi - uLo) - 3 * (SigmaHi + SigmaLo);
            // This is double division, so when both sigmas are 0 the result is infinity, or NaN if
            // the means are also equal, not an exception. Log10 carries that value into SNR, and a
            // negative ratio gives NaN there.
            SNR_Ratio = (uHi - uLo) / (SigmaHi + SigmaLo);
            SNR = 20 * Math.Log10(SNR_Ratio);
        }
    }

    /// <summary>
    /// Computes horizontal eye figures from crossing times. S1 holds left-side crossings and S2
    /// right-side crossings, and every result is computed once in the constructor from their means
    /// and spreads.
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
            this.Yth = yth;
            this.S1 = s1;
            this.S2 = s2;
            this.ut1 = -1;
            this.ut2 = -1;
            this.Sigmat1 = -1;
            this.Sigmat2 = -1;
            this.BitPeriod = -1;
            this.Fclk = -1;
            this.EyeWidth = -1;

            UpdateEyeParameters();
        }

        /// <summary>
        /// S1 and S2 must each hold at least one value, because Enumerable.Average throws
        /// InvalidOperationException on an empty sequence. Example: ut1 0.0001 and ut2 0.0006 give
        /// BitPeriod 0.0005 and Fclk 1 / 0.001 = 1000. With both sigmas at 0.00001, EyeWidth is
        /// 0.0005 - 0.00006 = 0.00044.
        /// </summary>
        public void UpdateEyeParameters()
        {
            this.ut1 = this.S1.Average();
            this.ut2 = this.S2.Average();
            this.Sigmat1 = ModuleHelperTPT.GetStandardDeviation(S1);
            this.Sigmat2 = ModuleHelperTPT.GetStandardDeviation(S2);
            this.BitPeriod = ut2 - ut1;
            // Fclk is the reciprocal of twice the bit period; if ut1 equals ut2, this becomes
            // infinity rather than an exception.
            this.Fclk = (1 / (2 * (ut2 - ut1)));
            this.EyeWidth = (ut2 - ut1) - 3 * (Sigmat2 + Sigmat1);
        }
    }
}
