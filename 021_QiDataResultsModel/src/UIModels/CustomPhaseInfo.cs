/*
 * Groups one info object per phase (ping, configuration, negotiation, calibration and power
 * transfer) for the digital ping UI. The fields are private with no accessors, and each phase
 * class is empty, so an instance exposes no data.
 */
namespace QiDataResultsModel.UIModels
{
    /// <summary>
    /// RX_DigitalPing UI
    /// </summary>
    public class CustomPhaseInfo
    {
        PingPhaseInfo pingInfo = new PingPhaseInfo();
        ConfigurationPhaseInfo configPhase = new ConfigurationPhaseInfo();
        NegotiationPhaseInfo negPhase = new NegotiationPhaseInfo();
        CalibrationPhaseInfo calibInfo = new CalibrationPhaseInfo();
        PowerTransferPhaseInfo powerTransferPhase = new PowerTransferPhaseInfo();
    }

    public class PingPhaseInfo
    { }
    public class ConfigurationPhaseInfo
    { }
    public class NegotiationPhaseInfo
    { }
    public class CalibrationPhaseInfo
    { }
    public class PowerTransferPhaseInfo
    { }
}
