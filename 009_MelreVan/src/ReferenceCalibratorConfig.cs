/*
 * Holds two dead time integers and three flags for half bridge mode, PWM start and PWM reload. The
 * constructor repeats the zero and false initializers.
 */
namespace MelreVan
{
    public class ReferenceCalibratorConfig
    {
        public int DeadTime = 0;
        public int DeadTime1 = 0;
        public bool IsHalfBridge = false;
        public bool IsPWMStart = false;
        public bool IsPWMReload = false;

        public ReferenceCalibratorConfig()
        {
            DeadTime = 0;
            DeadTime1 = 0;
            IsHalfBridge = false;
            IsPWMStart = false;
            IsPWMReload = false;
        }
    }
}
