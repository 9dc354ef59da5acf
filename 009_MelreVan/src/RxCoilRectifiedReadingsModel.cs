/*
 * Groups one set of receiver readings, power plus rectified current and voltage, all starting at
 * zero.
 */
namespace MelreVan
{
    public class RxCoilRectifiedReadingsModel
    {
        public double RxPower;
        public double RectifiedCurrent;
        public double RectifiedVoltage;

        public RxCoilRectifiedReadingsModel()
        {
            RxPower = 0.0;
            RectifiedCurrent = 0.0;
            RectifiedVoltage = 0.0;
        }
    }
}
