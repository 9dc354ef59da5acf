/*
 * Pairs a duty cycle with a PWM frequency, both starting at zero.
 */
namespace MelreVan
{
    public class ReferenceCalibratorFrequencyData
    {
        public double DutyCycle = 0.0; 
        public double PWM_Freq = 0.0;

        public ReferenceCalibratorFrequencyData()
        {
            DutyCycle = 0.0;
            PWM_Freq = 0.0;
        }
    }
}
