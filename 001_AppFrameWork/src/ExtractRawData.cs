/*
 * Data shapes for per-channel ADC calibration: a dictionary from MeasurementChannels to
 * RtCalbibrationInfo, where each entry holds a value/count pair and a linearity flag that defaults
 * to true.
 */
using System.Collections.Generic;
namespace AppFrameWork
{
    public class RtAdcChannelCalibration
    {
        public Dictionary<MeasurementChannels, RtCalbibrationInfo> Data;

        public RtAdcChannelCalibration()
        {
            Data = new Dictionary<MeasurementChannels, RtCalbibrationInfo>();
        }
    }

    public class RtCalbibrationInfo
    {
        public RtChannelData Data;
        public bool IsLinear = true;

        public RtCalbibrationInfo()
        {}
    }

    public class RtChannelData
    {
        double Value;
        double Counts;

        public RtChannelData(double value, double counts)
        {
            Value = value;
            Counts = counts;
        }
    }
}
