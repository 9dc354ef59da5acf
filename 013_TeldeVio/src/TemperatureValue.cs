/*
 * Wraps a ChannelValue list, created empty so entries can be added at once.
 */
using System.Collections.Generic;

namespace TeldeVio
{
    public class TemperatureValue
    {
        public List<ChannelValue> Tvalues;

        public TemperatureValue()
        {
            Tvalues = new List<ChannelValue>();
        }
    }
}
