/*
 * Stores a voltage, current and power as public doubles; nothing keeps power consistent with the
 * other two.
 */
using System.ComponentModel.Design.Serialization;
using System.Transactions;

namespace LordeLix.MPP
{
    public class RectifeidData
    {
        public double RectifeidVoltage = 0;
        public double RectifiedCurrent = 0;
        public double RectifedPower=0;
        /// <summary>
        /// Every new instance starts with all three at zero.
        /// </summary>
        public RectifeidData()
        {
            RectifeidVoltage = 0;
            RectifiedCurrent=0;
            RectifedPower=0;
        }
    }
}
