/*
 * Holds two plain settings groups: dead times and PWM bridge flags, plus a duty cycle with a PWM
 * frequency.
 */
namespace QiDataResultsModel.Models
{
    public class ReferenceCalibratorConfig
    {
        public int DeadTime = 0;
        public int DeadTime1 = 0;
        public bool IsHalfBridge = false;
        public bool IsPWMStart = false;
        public bool IsPWMReload = false;
    }

    public class ReferenceCalibratorFrequencyData
    {
        public double DutyCycle = 0;
        public double PWM_Freq = 0;
    }
}
