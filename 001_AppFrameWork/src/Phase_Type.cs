using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Description gives the long label and TestIDShortForm the short tag used in test IDs.
    /// </summary>
    public enum Phase_Type
    {
        [Description("Reset phase")] [TestIDShortForm("Reset")] Reset_Phase = 0,
        [Description("Selection phase")] [TestIDShortForm("Selection")] Selection_Phase = 1,
        [Description("Ping phase")] [TestIDShortForm("Ping")] Ping_Phase = 2,
        [Description("ID and Config phase")] [TestIDShortForm("ID&CFG")] Identification_And_Configuration_Phase = 3,
        [Description("PT phase")] [TestIDShortForm("PT")] Power_transfer_Phase = 4,
        [Description("Negotiation phase")] [TestIDShortForm("Nego")] Negotiation_phase = 5,
        [Description("Calibration phase")] [TestIDShortForm("Calib")] Calibration_Phase = 6,
        [Description("Renegotiation phase")] [TestIDShortForm("ReNeg")] Renegotiation_phase = 7,
        /// <summary>
        /// The short form "Shutdown" differs from the Description "Detach".
        /// </summary>
        [Description("Detach")] [TestIDShortForm("Shutdown")] Detach = 8,
        /// <summary>
        /// Shares the short form "PT" with Power_transfer_Phase, so the short tag alone cannot tell
        /// these two phases apart.
        /// </summary>
        [Description("MPP PT phase")] [TestIDShortForm("PT")] MPP_Power_transfer_phase = 9,
        [Description("cloak phase")] [TestIDShortForm("Cloak")] Cloak_Phase = 10,
        [Description("Unknown")] [TestIDShortForm("Unknown")] Unknown = 11
    }
}
