/*
 * Holds the settings for validating one expected phase, defaulting to negotiation phase, high
 * frequency, no packets and the flag set.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;

namespace WelvoTra
{
    public class ExpPhaseValidationParam
    {
        public Phase_Type phaseTpye = Phase_Type.Negotiation_phase;
        public OperatingFrequency opFreq = OperatingFrequency.high;
        /// <summary>
        /// No list is created here, so this stays null until assigned.
        /// </summary>
        public List<PacketDataModel> pktLst = null;
        public bool valXCEOrPLA = true;
        public ExpPhaseValidationParam()
        {
            phaseTpye = Phase_Type.Negotiation_phase;
            opFreq = OperatingFrequency.high;
            pktLst = null;
            valXCEOrPLA = true;
        }

    }
}
