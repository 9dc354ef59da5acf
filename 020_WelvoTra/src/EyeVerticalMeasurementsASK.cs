/*
 * Computes vertical eye figures from a high and a low list of sample levels: their means, standard
 * deviations, amplitude, eye height and signal-to-noise ratio. The constructor resets every result
 * to -1 and fills them at once through UpdateEyeParameters.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra
{
    public class EyeVerticalMeasurementsASK
    {
        public double Yth = -1;
        public List<double> SHi = null;
        public List<double> SLo = null;

        //ut2/3 values
        public double uHi = -1;
        public double uLo = -1;

        //Senigma2/3 values
        public double SigmaHi = -1;
        public double SigmaLo = -1;

        public double EyeAmplitude = -1;
        public double EyeHeight = -1;
        public double SNR_Ratio = -1;//Signal to Noise Ratio
        public double SNR = -1;//Signal to Noise Ratio in dB
        public double Amplitudehigh = -1;
        public double AmplitudeLow = -1;
        public double InitialYthValue = -1;

        public EyeVerticalMeasurementsASK(double yth, List<double> Shi, List<double> Sho)
        {
            Yth = yth;
            SHi = Shi;
            SLo = Sho;
            //ut2/3 values
            uHi = -1;
            uLo = -1;

            //Senigma2/3 values
            SigmaHi = -1;
            SigmaLo = -1;
            EyeAmplitude = -1;
            EyeHeight = -1;
            SNR_Ratio = -1;
            SNR = -1;
            InitialYthValue = -1;

            UpdateEyeParameters();
        }



        public void UpdateEyeParameters()
        {
            try
            {
                //Eye amplitude
                if (SHi.Count > 0)
                    uHi = SHi.Average();

                if (SLo.Count > 0)
                    uLo = SLo.Average();

                //Eye height
                Yth = MPP_Development.CurveMethodYth.YthValue;

                SigmaHi = ModuleHelperTPT.GetStandardDeviation(SHi);
                SigmaLo = ModuleHelperTPT.GetStandardDeviation(SLo);
                EyeAmplitude = uHi - uLo;
                // Example: uHi 1.0, uLo 0.2 and sigmas of 0.02 each give amplitude 0.8, height
                // 0.68, ratio 20 and SNR of about 26.02 dB.
                EyeHeight = uHi - uLo - (3 * (SigmaHi + SigmaLo));
                // These are doubles, so a zero sigma sum gives infinity or NaN, not an exception.
                SNR_Ratio = (uHi - uLo) / (SigmaHi + SigmaLo);
                SNR = 20 * Math.Log10(SNR_Ratio);

                Amplitudehigh = uHi;
                AmplitudeLow = uLo;
            }//try
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogVerbose, string.Format("EyeVerticalMeasurements : UpdateEyeParameters : {0}", ex));    
            }//catch
        }//UpdateEyeParameters()
    }//class
}//ns
