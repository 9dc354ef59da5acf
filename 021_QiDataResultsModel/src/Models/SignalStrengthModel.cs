/*
 * Holds a signal strength value and its voltage, both zero by default.
 */
namespace QiDataResultsModel.Models
{
    public class SignalStrengthModel
    {
        public double SignalStrengthValue = 0;
        public double SignalStrengthVoltage = 0;

        public SignalStrengthModel()
        {
            SignalStrengthValue = 0.0;
            SignalStrengthVoltage = 0.0;
        }
    }
}
