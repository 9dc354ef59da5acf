/*
 * Computes horizontal eye figures for an ASK signal from three lists of sample positions: S1 and
 * S2 bound a bit and S_mid lies between them. The constructor stores the list references and calls
 * UpdateEyeParameters straight away. That method averages each list, takes the spread of S1 and
 * S_mid, and derives the bit period, the horizontal positions, the half-bit period, the half eye
 * width and the clock frequency. The CLOCK_RECOVERY_REF setting chooses the units: time through
 * SampleRate, or multiples of half of CurveMethodYth.BitIntervalAverage_Samples. Fields that are
 * never reached keep their -1 default.
 */
using AppFrameWork;

using System;
using System.Collections.Generic;
using System.Linq;

using static System.Net.Mime.MediaTypeNames;


namespace WelvoTra
{

    public class EyeHorizontalMeasurementsASK
    {
        /// <summary>
        /// Multiplied with sample counts to give time, so it acts as a time per sample.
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

        //EN28169 ROP
        public double HorizontalLeft = -1;
        public double HorizontalMid = -1;
        public double HorizontalRight = -1;

        //EN28169 ROP
        public double HalfBitPeriod = -1;

        /// <summary>
        /// The lists are held by reference; UpdateEyeParameters copies them before averaging.
        /// </summary>
        public EyeHorizontalMeasurementsASK(double samplert, double yth, List<double> s1, List<double> smid, List<double> s2)
        {
            SampleRate = samplert;
            Yth = yth;
            S1 = s1;
            S_mid = smid;
            S2 = s2;
            ut1 = -1;
            ut2 = -1;
            ut3 = -1;
            Sigmat1 = -1;
            Sigmat2 = -1;
            BitPeriod = -1;
            Fclk = -1;
            HalfEyeWidth = -1;

            UpdateEyeParameters();
        }

        public void UpdateEyeParameters()
        {
            try
            {
                // With no S2 or S_mid positions, only Fclk is set, to 0; every other result stays
                // -1.
                if (S2.Count == 0 || S_mid.Count() == 0)
                {
                    Fclk = 0;
                }
                else
                {
                    //1) create copies of the input arrays
                    if (!FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.CLOCK_RECOVERY_REF,false))
                    {
                        List<double> S1old = new List<double>();
                        for (int i = 0; i < S1.Count; i++)
                            S1old.Add(S1[i]);

                        List<double> Smid = new List<double>();
                        for (int i = 0; i < S_mid.Count; i++)
                            Smid.Add(S_mid[i]);

                        List<double> S2old = new List<double>();
                        for (int i = 0; i < S2.Count; i++)
                            S2old.Add(S2[i]);

                        // An empty S1 puts the left edge at 0. S2 and S_mid are non-empty in this
                        // branch, so their averages are always taken.
                        if (S1old.Count > 0)
                            ut1 = S1old.Average();
                        else
                            ut1 = 0;

                        if (Smid.Count > 0)
                            ut2 = Smid.Average();

                        if (S2old.Count > 0)
                            ut3 = S2old.Average();

                        // Spread is taken only for S1 and S_mid; S2's spread plays no part.
                        Sigmat1 = ModuleHelperTPT.GetStandardDeviation(S1old);
                        if(Smid.Count>0)
                        Sigmat2 = ModuleHelperTPT.GetStandardDeviation(Smid);

                        //2) convert from samples to ps
                        double BitRate = 2000;

                        // UI is 1/(2*2000) = 0.00025.
                        double UI = (double)(1 / (2 * BitRate));
                        double UIPam = (double)(1 / BitRate);

                        ut1 = ut1 * SampleRate;
                        ut2 = ut2 * SampleRate;
                        ut3 = ut3 * SampleRate;

                        Sigmat1 = Sigmat1 * SampleRate;
                        Sigmat2 = Sigmat2 * SampleRate;

                        // In this branch BitPeriod is a time: ut1 0 and ut3 0.0005 give 0.0005.
                        BitPeriod = ut3 - ut1;

                        double ScopeSignalFreq = 4000;

                        //EN28169 ROP
                        HorizontalLeft = ScopeSignalFreq * ut1;
                        HorizontalRight = ScopeSignalFreq * ut3;
                        if (Smid.Count > 0)
                        {
                            // Half-bit figures are in UI units, and the sigma term subtracted
                            // below is converted to UI units as well.
                            HalfBitPeriod = (ut2 - ut1) / UI;
                            double x2 = (ut3 - ut2) / UI;
                            //EN28169 ROP
                            HorizontalMid = ScopeSignalFreq * ut2;
                            // Example: ut1 0, ut2 0.0002 and ut3 0.0005 give 0.8 and 1.2. A sigma
                            // sum of 0.00001 subtracts 3*0.04 = 0.12, so HalfEyeWidth is 0.68.
                            HalfEyeWidth = Math.Min(HalfBitPeriod, x2) - (3 * ((Sigmat1 + Sigmat2) / UI));
                        }
                        // The inverse of the S1-to-S2 time, which is 2000 for the example above.
                        // Equal means give infinity rather than an exception.
                        Fclk = 1 / (ut3 - ut1);
                    }
                    else
                    {
                        List<double> S1old = new List<double>();
                        for (int i = 0; i < S1.Count; i++)
                            S1old.Add(S1[i]);

                        List<double> Smid = new List<double>();
                        for (int i = 0; i < S_mid.Count; i++)
                            Smid.Add(S_mid[i]);

                        List<double> S2old = new List<double>();
                        for (int i = 0; i < S2.Count; i++)
                            S2old.Add(S2[i]);

                        if (S1old.Count > 0)
                            ut1 = S1old.Average();
                        else
                            ut1 = 0;

                        if (Smid.Count > 0)
                            ut2 = Smid.Average();

                        if (S2old.Count > 0)
                            ut3 = S2old.Average();

                        Sigmat1 = ModuleHelperTPT.GetStandardDeviation(S1old);
                        if (Smid.Count > 0)
                            Sigmat2 = ModuleHelperTPT.GetStandardDeviation(Smid);

                        //2) convert from samples to ps
                        double BitRate = 2000;
                        double UI = (double)(1 / (2 * BitRate));
                        double UIPam = (double)(1 / BitRate);


                        // Positions stay in samples and are divided by half of
                        // BitIntervalAverage_Samples. With 200 samples, ut1 10 and ut3 210 give
                        // BitPeriod 2.
                        BitPeriod = ((ut3 - ut1)/ (MPP_Development.CurveMethodYth.BitIntervalAverage_Samples / 2));
                        double ScopeSignalFreq = 4000;

                        //EN28169 ROP
                        HorizontalLeft = ScopeSignalFreq * (ut1 / MPP_Development.CurveMethodYth.BitIntervalAverage_Samples);
                        HorizontalRight = ScopeSignalFreq * (ut3 / MPP_Development.CurveMethodYth.BitIntervalAverage_Samples);
                        if (Smid.Count > 0)
                        {
                            // ut2 110 gives HalfBitPeriod 1 and x2 1; the sigmas are scaled by the
                            // same half interval.
                            HalfBitPeriod = (ut2 - ut1) / (MPP_Development.CurveMethodYth.BitIntervalAverage_Samples / 2);
                            double x2 = (ut3 - ut2) / (MPP_Development.CurveMethodYth.BitIntervalAverage_Samples / 2);
                            //EN28169 ROP
                            HorizontalMid = ScopeSignalFreq * (ut2 / MPP_Development.CurveMethodYth.BitIntervalAverage_Samples);
                            HalfEyeWidth = Math.Min(HalfBitPeriod , x2) - (3 * ((Sigmat1 + Sigmat2)/ (MPP_Development.CurveMethodYth.BitIntervalAverage_Samples / 2)));
                        }
                        // Equal to 1/((ut3-ut1)*SampleRate), so Fclk is again in inverse time.
                        Fclk = (1 / (ut3 - ut1) * (1 /SampleRate));
                    }

                }
                // Abs is applied only when the edges were present, so unset fields keep their -1
                // default.
                if (S2.Count > 0 && S_mid.Count() > 0)
                {
                    HalfBitPeriod = Math.Abs(HalfBitPeriod);
                    HalfEyeWidth = Math.Abs(HalfEyeWidth);
                }

            }//try
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogVerbose, string.Format("EyeHorizontalMeasurements : UpdateEyeParameters : {0}", ex)); 
            }//catch

        }//UpdateEyeParameters()

    }//class
}//ns
