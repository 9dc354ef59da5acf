/*
 * Groups channel and value pairs into one message. Each pair holds a measured value for one
 * channel.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace TeldeVio
{
    public class MessageVoltCurrent
    {
        public List<MeasurementKeyValuePair> KeyValuePairs = null;

        public MessageVoltCurrent()
        {
            // The list starts empty, so AddKeyValuePairs can be called right after construction.
            KeyValuePairs = new List<MeasurementKeyValuePair>();
        }
        
        public void AddKeyValuePairs(MeasurementKeyValuePair KeyValuePair)
        {
            KeyValuePairs.Add(KeyValuePair);
        }
    }

    public class MeasurementKeyValuePair
    {
        public MeasurementChannels measCH = MeasurementChannels.AD_MaxChan;
        /// <summary>
        /// NaN marks an unset value, but the only constructor always overwrites it with the value
        /// it is given.
        /// </summary>
        public Double measurmentValue = Double.NaN;

        public MeasurementKeyValuePair(MeasurementChannels channel, Double value)
        {
            measCH = channel;
            measurmentValue = value;
        }
    }
}
