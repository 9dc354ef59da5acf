/*
 * Holds one measurement channel's calibration: a constant offset plus gradient segments keyed by
 * an integer start value. It is marked Serializable so the runtime's serializers accept it.
 */
using System;
using System.Collections.Generic;

namespace AppFrameWork
{
    [Serializable]
    public class CalibrationData
    {
        public MeasurementChannels mChannel = MeasurementChannels.NONE;
        public double ConstantOffset = 0;
        public double CableComponsation = 0;
        public double AvgGradient = 0;
        /// <summary>
        /// Keys come from the Startval passed to AddGradientVal. The Gradientinfo's own double
        /// dStartVal is not checked against the key.
        /// </summary>
        public Dictionary<int, Gradientinfo> Gradient = new Dictionary<int, Gradientinfo>();
        public CalibrationData(MeasurementChannels lmeasChannel, double constantOffset)
        {
            try
            {
                mChannel = lmeasChannel;
                ConstantOffset = constantOffset;
                AvgGradient = 0D;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR,
                            "CalibrationData - ComputeAndStoreMultiplier(): " + ex);
            }
        }

        /// <summary>
        /// Calling Add on an existing key would throw, so an existing start value is overwritten
        /// instead and the last call for a key wins.
        /// </summary>
        public void AddGradientVal(int Startval, Gradientinfo ginfo)
        {
            if (Gradient.ContainsKey(Startval))
                Gradient[Startval] = ginfo;
            else
                Gradient.Add(Startval, ginfo);

        }
    }
}
