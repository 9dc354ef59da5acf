/*
 * Maps ADC channels to the streamer's measurement channels. Coil voltage and coil current map one
 * to one, the three programmable-gain rectified-voltage channels all become Rectified_Voltage, and
 * high-side rectified current becomes Rectified_Current.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TelroTra.SysData.Communication
{
    public static class ConvertChannels
    {
        /// <summary>
        /// Any channel not listed, including every BANK4 to BANK9 channel and NONE, returns
        /// Undefined.
        /// </summary>
        public static MeasurementChannels ToStreamer(TelroTra.SysData.ADC_Channel channel)
        {
            if (channel == ADC_Channel.BANK1_Coil_Voltage)
                return MeasurementChannels.Coil_Voltage;
            else if (channel == ADC_Channel.BANK2_Coil_Current)
                return MeasurementChannels.Coil_Current;
            else if (channel == ADC_Channel.BANK3_Programmable_Gain_0_Rectified_Voltage ||
                channel == ADC_Channel.BANK3_Programmable_Gain_1_Rectified_Voltage ||
                channel == ADC_Channel.BANK3_Programmable_Gain_2_Rectified_Voltage)
                return MeasurementChannels.Rectified_Voltage;
            else if (channel == ADC_Channel.BANK3_Rectified_Current_High_Side)
                return MeasurementChannels.Rectified_Current;
            else
                return MeasurementChannels.Undefined;
        }

        /// <summary>
        /// The output follows a fixed order and holds each channel at most once, whatever the input
        /// order or duplicates. Two gain channels still add a single Rectified_Voltage, and
        /// unmapped channels add nothing.
        /// </summary>
        public static List<MeasurementChannels> ToStreamer(List<ADC_Channel> channel)
        {
            List<MeasurementChannels> convertedChannels = new List<MeasurementChannels>();
            if (channel.Contains(TelroTra.SysData.ADC_Channel.BANK1_Coil_Voltage))
                convertedChannels.Add(MeasurementChannels.Coil_Voltage);
            if (channel.Contains(TelroTra.SysData.ADC_Channel.BANK2_Coil_Current))
                convertedChannels.Add(MeasurementChannels.Coil_Current);
            if (channel.Contains(TelroTra.SysData.ADC_Channel.BANK3_Programmable_Gain_0_Rectified_Voltage) ||
                channel.Contains(TelroTra.SysData.ADC_Channel.BANK3_Programmable_Gain_1_Rectified_Voltage) ||
                channel.Contains(TelroTra.SysData.ADC_Channel.BANK3_Programmable_Gain_2_Rectified_Voltage))
                convertedChannels.Add(MeasurementChannels.Rectified_Voltage);
            if (channel.Contains(TelroTra.SysData.ADC_Channel.BANK3_Rectified_Current_High_Side))
                convertedChannels.Add(MeasurementChannels.Rectified_Current);
            return convertedChannels;
        }

        public static void DMM_Channels()
        {

        }
    }
}
