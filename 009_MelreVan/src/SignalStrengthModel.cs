/*
 * Pairs a signal strength value with its voltage; both fields start at zero.
 */
namespace MelreVan
{
    public class SignalStrengthModel
    {
        public double SignalStrengthValue = 0;
        public double SignalStrengthVoltage = 0.0;
        public SignalStrengthModel()
        {
            SignalStrengthValue = 0;
            SignalStrengthVoltage = 0.0;
        }
    }
}
