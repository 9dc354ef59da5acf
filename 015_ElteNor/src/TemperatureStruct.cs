/*
 * Plain holders for temperature readings tied to multiplexer channels. ChannelValue pairs a
 * channel with a float reading, TemperatureValue gathers these in a list, and Channels holds two
 * float readings plus a channel-to-int map. Each constructor sets empty collections or zero
 * values, so new instances have no null members.
 */
namespace ElteNor
{
    using System.Collections.Generic;
    using AppFrameWork;

    public class TemperatureValue
    {
        public List<ChannelValue> Tvalues;

        public TemperatureValue()
        {
            Tvalues =new List<ChannelValue>();
        }
    }

    public class Channels
    {
        public float Channel1;
        public float Channel2;
        public Dictionary<ThermoMuxChannel, int> selChList = null;        
        public Channels()
        {
            Channel1 = 0.0f;
            Channel2 = 0.0f;
            selChList = new Dictionary<ThermoMuxChannel, int>();
        }
    }

    public class ChannelValue
    {
        public ThermoMuxChannel Chnl;
        public float ChnlVal;

        public ChannelValue()
        {
            Chnl = ThermoMuxChannel.NONE;
            ChnlVal = 0.0f;
        }
    }    
}
