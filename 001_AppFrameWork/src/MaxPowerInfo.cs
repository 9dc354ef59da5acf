/*
 * Tracks power negotiation state: a configured maximum that starts at 5.0, a requested maximum and
 * two status flags. Reset restores all four starting values.
 */
namespace AppFrameWork
{
    public class MaxPowerInfo
    {
        public double MaxPowerCFG { get; set; } = 5.0;
        public double MaxPowerSRQ { get; set; }
        public bool IsNegotiationCompleted { get; set; }
        public bool IsSRQRPAcknowleged { get; set; }

        public void Reset()
        {
            MaxPowerCFG = 5.0;
            MaxPowerSRQ = 0;
            IsNegotiationCompleted = false;
            IsSRQRPAcknowleged = false;
        }
    }  
    
}
