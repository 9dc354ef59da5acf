/*
 * Holds voltage, current and power values, each starting at 0 and set independently, with no
 * derivation between them.
 */
namespace TeldeVio
{
    public class RectifeidData
    {
        public double RectifeidVoltage = 0;
        public double RectifiedCurrent = 0;
        public double RectifedPower = 0;
        public RectifeidData()
        {
            RectifeidVoltage = 0;
            RectifiedCurrent = 0;
            RectifedPower = 0;
        }
    }
}
