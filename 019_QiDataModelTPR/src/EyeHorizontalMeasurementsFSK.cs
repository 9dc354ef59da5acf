/*
 * Reduces three sets of crossing times around a threshold to horizontal eye figures: mean
 * positions, spreads, bit period, clock frequency and half eye width. The constructor stores the
 * sets and immediately calls UpdateEyeParameters, so the results are ready once it returns. When
 * the middle set is empty, the middle position and half bit period are derived from the outer two
 * sets.
 */
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    public class EyeHorizontalMeasurementsFSK
    {
        /// <summary>
        /// Each result starts at -1 and keeps that value unless both outer sets are non-empty.
        /// </summary>
        public double SampleRate = -1;
        public double Yth = -1;
        public List<double> S1 = null;
        public List<double> S_mid = null;
        public List<double> S2 = null;

        public double ut1 = -1;
        public double ut2 = -1;
        public double ut3 = -1;

        public double Sigmat1 = -1;
        public double Sigmat2 = -1;

        public double BitPeriod = -1;

        public double Fclk = -1;
        public double HalfEyeWidth = -1;
        public double HorizontalLeft = -1;
        public double HorizontalMid = -1;
        public double HorizontalRight = -1;
        public double HalfBitPeriod = -1;

        public EyeHorizontalMeasurementsFSK(double samplert, double yth, List<double> s1, List<double> smid, List<double> s2)
        {
            this.SampleRate = samplert;
            this.Yth = yth;
            this.S1 = s1;
            this.S_mid = smid;
            this.S2 = s2;
            this.ut1 = -1;
            this.ut2 = -1;
            this.ut3 = -1;
            this.Sigmat1 = -1;
            this.Sigmat2 = -1;
            this.BitPeriod = -1;
            this.Fclk = -1;
            this.HalfEyeWidth = -1;
            this.UpdateEyeParameters();
        }

        public void UpdateEyeParameters()
        {
            try
            {
                // If either outer set is empty, nothing is computed and the results stay -1; an
                // exception is logged and leaves whatever was computed up to that point.
                if (this.S1.Count > 0 && this.S2.Count > 0)
                {
                    double samplingnumber = this.SampleRate / 2;

                    List<double> S1 = this.S1;
                    List<double> Smid = this.S_mid;
                    List<double> S2 = this.S2;

                    this.ut1 = S1.Average();
                    if (Smid.Count > 0)
                        this.ut2 = Smid.Average();
                    this.ut3 = S2.Average();

                    this.Sigmat1 = ModuleHelperTPR.GetStandardDeviation(S1);
                    // The second spread comes from the middle set when it has values, otherwise
                    // from the right set.
                    if (Smid.Count > 0)
                        this.Sigmat2 = ModuleHelperTPR.GetStandardDeviation(Smid);
                    else
                        this.Sigmat2 = ModuleHelperTPR.GetStandardDeviation(S2);

                    this.BitPeriod = (this.ut3 - this.ut1);

                    // Positions are scaled by half the sample rate. Example: rate 128 with ut1
                    // 0.1, ut2 0.6 and ut3 1.1 gives Left 6.4, Mid 38.4, Right 70.4 and
                    // HalfBitPeriod 0.5; with sigmas 0.01 and 0.02, HalfEyeWidth is 0.5 minus
                    // 0.09, or 0.41, and Fclk is 1.
                    double unitix = samplingnumber;
                    this.HorizontalLeft = unitix * this.ut1;
                    this.HorizontalRight = unitix * this.ut3;

                    if (Smid.Count > 0)
                    {
                        this.HalfBitPeriod = (this.ut2 - this.ut1);
                        this.HorizontalMid = unitix * this.ut2;
                        // The narrower of the two half-eyes is used, less three times the sum of
                        // both spreads.
                        this.HalfEyeWidth = Math.Min(this.ut2 - this.ut1, this.ut3 - this.ut2) - 3 * (this.Sigmat2 + this.Sigmat1);
                    }
                    else
                    {
                        this.HalfBitPeriod = (this.ut3 - this.ut1) / 2;
                        // With no middle crossings, the mid position is taken halfway between ut1 and ut3.
                        this.HorizontalMid = unitix * (this.ut1 + this.HalfBitPeriod);
                        this.HalfEyeWidth = (this.ut3 - this.ut1) / 2 - 3 * (this.Sigmat2 + this.Sigmat1);
                    }

                    // Because this is double division, equal outer means give an infinite
                    // frequency rather than an exception.
                    this.Fclk = 1 / (this.ut3 - this.ut1);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, string.Format("EyeHorizontalMeasurements : UpdateEyeParameters : {0}", ex));
            }
        }
    }
}
