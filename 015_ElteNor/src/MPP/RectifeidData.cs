/*
 * Holds rectified voltage, current and power as doubles, all zero after construction, with no
 * calculation between them.
 */
using System;

namespace ElteNor.MPP
{
    public class RectifeidData
    {
        public Double RectifeidVoltage = 0;
        public Double RectifiedCurrent = 0;
        public Double RectifedPower = 0;
        public RectifeidData()
        {
            this.RectifeidVoltage = 0;
            this.RectifiedCurrent = 0;
            this.RectifedPower = 0;
        }

    }
}
