/*
 * Groups phase settings into negotiation, power transfer, calibration and ID parts, with value
 * equality over most of them. Nearly every setting is held as a string, so Equals compares them as
 * text and callers must parse them where numbers are needed. The constructor creates all four
 * parts. Equals relies on that, because it reads each part without a null check.
 */
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
    /// <summary>
    /// This is class id PhaseSettings*
    /// Consist of 4 more class wherein it define the Guaranteed power if it is equal to potential power
    /// And defining all the required parameters in negotiation phase,power transfer etc
    /// </summary>
    public class PhaseSettings
    {
        /// <summary>
        /// Creating all four parts here means a new instance has no null parts for Equals or
        /// callers to meet.
        /// </summary>
        public PhaseSettings()
        {
            NegotiationPhaseSetting = new NegotiationPhaseSettings();
            PowerTransferPhaseSetting = new PowerTransferPhaseSettings();
            CalibrationPhaseSetting = new CalibrationPhaseSettings();
            IdPhaseSetting = new IdPhaseSettings();
        }
        public NegotiationPhaseSettings NegotiationPhaseSetting;
        public PowerTransferPhaseSettings PowerTransferPhaseSetting;
        public CalibrationPhaseSettings CalibrationPhaseSetting;
        public IdPhaseSettings IdPhaseSetting;

        /// <summary>
        /// Returns false for null or any non-PhaseSettings object; otherwise it returns true only
        /// when every checked field matches. It skips IdPhaseSetting entirely,
        /// maximumPowerEqualToPotentialPower, and Replaced_RPMode, RP_Position,
        /// selectedRpForcedIndex and rpForced, so two settings that differ only there compare
        /// equal. A null part on either side throws NullReferenceException.
        /// </summary>
        public override bool Equals(object objSettings)
        {
            bool isEqual = false;
            PhaseSettings powerSettings = objSettings as PhaseSettings;
            if (powerSettings != null)
            {
                // Strings compare by exact text, so a retry count of "3" differs from "03". For
                // example, two instances with TRetry "10" on both sides but TRetryIDPhase "5" and
                // "8" are still equal.
                if (this.NegotiationPhaseSetting.DisableNegotiationPhase == powerSettings.NegotiationPhaseSetting.DisableNegotiationPhase
                    && this.NegotiationPhaseSetting.ForceNegotiationPhase == powerSettings.NegotiationPhaseSetting.ForceNegotiationPhase
                    && this.NegotiationPhaseSetting.PacketRetryCount == powerSettings.NegotiationPhaseSetting.PacketRetryCount
                    && this.NegotiationPhaseSetting.TRetry == powerSettings.NegotiationPhaseSetting.TRetry
                    && this.NegotiationPhaseSetting.GuaranteedPowerEqualToPotentialPower == powerSettings.NegotiationPhaseSetting.GuaranteedPowerEqualToPotentialPower

                    && this.CalibrationPhaseSetting.CalibrationPhaseRetries == powerSettings.CalibrationPhaseSetting.CalibrationPhaseRetries
                    && this.CalibrationPhaseSetting.ConfigureCeTimer == powerSettings.CalibrationPhaseSetting.ConfigureCeTimer
                    && this.CalibrationPhaseSetting.ConfigureRpMode1Timer == powerSettings.CalibrationPhaseSetting.ConfigureRpMode1Timer
                    && this.CalibrationPhaseSetting.ConfigureRpMode4Timer == powerSettings.CalibrationPhaseSetting.ConfigureRpMode4Timer
                    && this.CalibrationPhaseSetting.EnableCalibrationPhase == powerSettings.CalibrationPhaseSetting.EnableCalibrationPhase
                    && this.CalibrationPhaseSetting.FullLoad == powerSettings.CalibrationPhaseSetting.FullLoad
                    && this.CalibrationPhaseSetting.LightLoad == powerSettings.CalibrationPhaseSetting.LightLoad

                    && this.PowerTransferPhaseSetting.ControlErrorInvert == powerSettings.PowerTransferPhaseSetting.ControlErrorInvert
                    && this.PowerTransferPhaseSetting.ForceReceivedPower == powerSettings.PowerTransferPhaseSetting.ForceReceivedPower
                    && this.PowerTransferPhaseSetting.ReceivedPowerOffset == powerSettings.PowerTransferPhaseSetting.ReceivedPowerOffset
                    && this.PowerTransferPhaseSetting.ReceivedPowerOffset1 == powerSettings.PowerTransferPhaseSetting.ReceivedPowerOffset1
                    && this.PowerTransferPhaseSetting.ReceivedPowerOffset2 == powerSettings.PowerTransferPhaseSetting.ReceivedPowerOffset2
                    && this.PowerTransferPhaseSetting.TControl == powerSettings.PowerTransferPhaseSetting.TControl
                    && this.PowerTransferPhaseSetting.SelectedRPIndex == powerSettings.PowerTransferPhaseSetting.SelectedRPIndex
                    )

                    isEqual = true;
            }

            return isEqual;
        }

    }

    /// <summary>
    /// Holds the negotiation phase switches, retry settings as text and two power-equality flags;
    /// Equals compares only the guaranteed-power flag of the two.
    /// </summary>
    public class NegotiationPhaseSettings
    {
        public NegotiationPhaseSettings()
        {
            ForceNegotiationPhase = false;
            DisableNegotiationPhase = false;
            PacketRetryCount = "";
            TRetry = "";
            GuaranteedPowerEqualToPotentialPower = false;
            maximumPowerEqualToPotentialPower = false;
        }
        public bool ForceNegotiationPhase;
        public bool DisableNegotiationPhase;
        public string PacketRetryCount;
        public string TRetry;
        public bool GuaranteedPowerEqualToPotentialPower;
        public bool maximumPowerEqualToPotentialPower;
    }

    /// <summary>
    /// Holds power transfer options. Equals covers the two flags and five strings, but not the two
    /// lists, RP_Position or selectedRpForcedIndex.
    /// </summary>
    public class PowerTransferPhaseSettings
    {
        public PowerTransferPhaseSettings()
        {
            ForceReceivedPower = false;
            ControlErrorInvert = false;
            ReceivedPowerOffset = "";
            ReceivedPowerOffset1 = "";
            ReceivedPowerOffset2 = "";
            SelectedRPIndex = "";
            // Both lists start empty rather than null.
            Replaced_RPMode = new List<string>();
           
            RP_Position = "";
            TControl = "";
            selectedRpForcedIndex = "";
            rpForced = new List<string>();
        }
        public bool ForceReceivedPower;
        public bool ControlErrorInvert;
        public string ReceivedPowerOffset;
        public string ReceivedPowerOffset1;
        public string ReceivedPowerOffset2;
        public List<string> Replaced_RPMode;
        public string RP_Position;
        public string SelectedRPIndex;
        public string TControl;
        public string selectedRpForcedIndex;
        public List<string> rpForced;

    }


    /// <summary>
    /// Holds the ID phase retry time as text; PhaseSettings.Equals never reads it.
    /// </summary>
    public class IdPhaseSettings
    {
        public IdPhaseSettings()
        {
            TRetryIDPhase = "";
        }
        public string TRetryIDPhase;
    }


    /// <summary>
    /// Holds calibration settings, all compared by Equals. The enable flag starts false and the
    /// retry count, load and timer values start empty.
    /// </summary>
    public class CalibrationPhaseSettings
    {
        public CalibrationPhaseSettings()
        {
            EnableCalibrationPhase = false;
            CalibrationPhaseRetries = "";
            LightLoad = "";
            FullLoad = "";
            ConfigureCeTimer = "";
            ConfigureRpMode1Timer = "";
            ConfigureRpMode4Timer = "";
        }
        public bool EnableCalibrationPhase;
        public string CalibrationPhaseRetries;
        public string LightLoad;
        public string FullLoad;
        public string ConfigureCeTimer;
        public string ConfigureRpMode1Timer;
        public string ConfigureRpMode4Timer;

    }

}
