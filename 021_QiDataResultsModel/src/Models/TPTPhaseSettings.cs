/*
 * Holds the configurable timing and protocol settings for five phases: ping, identification,
 * negotiation, calibration and power transfer. TPTPhaseSettings creates one default instance of
 * each phase class and overrides Equals to compare two settings objects field by field across all
 * five. The phase classes are plain public-field holders whose constructors supply the defaults,
 * so a freshly built TPTPhaseSettings equals another freshly built one.
 */
using System.Collections.Generic;
using System.Linq;

namespace QiDataResultsModel.Models
{
    /// <summary>
    /// Every phase field is non-null after construction. Equals dereferences all five on both
    /// objects without checks, so assigning null to any of them makes a comparison throw
    /// NullReferenceException.
    /// </summary>
    public class TPTPhaseSettings
    {
        public TPTNegotiationPhaseSettings NegotiationPhaseSetting;

        public TPTPowerTransferPhaseSettings PowerTransferPhaseSetting;

        public TPTCalibrationPhaseSettings CalibrationPhaseSetting;

        public TPTIdPhaseSettings IdPhaseSetting;

        public TPTPingPhaseSettings PingPhaseSetting;

        /// <summary>
        /// Builds each phase object with its own defaults. No object is shared between instances,
        /// so two TPTPhaseSettings can be edited independently.
        /// </summary>
        public TPTPhaseSettings()
        {
            this.NegotiationPhaseSetting = new TPTNegotiationPhaseSettings();
            this.PowerTransferPhaseSetting = new TPTPowerTransferPhaseSettings();
            this.CalibrationPhaseSetting = new TPTCalibrationPhaseSettings();
            this.IdPhaseSetting = new TPTIdPhaseSettings();
            this.PingPhaseSetting = new TPTPingPhaseSettings();
        }

        /// <summary>
        /// Returns true only when every listed field matches, so the local settingsChanged ends up
        /// true for equal settings, not for changed ones. A null argument or one of another type
        /// returns false. RespondTONegotiationBit, ConfigModulationDepth and ConfigModulationCycles
        /// are left out of the comparison, so objects that differ only in those are treated as
        /// equal.
        /// </summary>
        public override bool Equals(object objSettings)
        {
            // Starts false, so both the wrong-type path and any mismatch fall through to a false
            // result.
            bool settingsChanged = false;
            // The as cast yields null for a null argument or a different type instead of throwing.
            TPTPhaseSettings currentSettings = objSettings as TPTPhaseSettings;

            if (currentSettings != null)
            {
                // The && chain stops at the first mismatch, and doubles use exact ==, so 65.0 and
                // 65.0000001 differ. For ModulationDepth and ModulationCycles, the first == is a
                // reference check that also passes when both are null. Otherwise both lists must
                // be non-null and SequenceEqual must match them element by element in order. For
                // example, { 256, 128 } against { 128, 256 } is unequal, and one null list against
                // a non-null one is unequal.
                if (this.PingPhaseSetting.T_Ping == currentSettings.PingPhaseSetting.T_Ping &&
                    this.PingPhaseSetting.T_Terminate == currentSettings.PingPhaseSetting.T_Terminate &&
                    this.PingPhaseSetting.T_First == currentSettings.PingPhaseSetting.T_First &&
                    this.PingPhaseSetting.T_Odi == currentSettings.PingPhaseSetting.T_Odi &&
                    this.PingPhaseSetting.T_Odt == currentSettings.PingPhaseSetting.T_Odt &&
                    this.PingPhaseSetting.T_Rat == currentSettings.PingPhaseSetting.T_Rat &&
                    this.IdPhaseSetting.T_Next_Max == currentSettings.IdPhaseSetting.T_Next_Max &&
                    this.IdPhaseSetting.T_Max == currentSettings.IdPhaseSetting.T_Max &&
                    this.NegotiationPhaseSetting.ManufacturerCode == currentSettings.NegotiationPhaseSetting.ManufacturerCode &&
                    this.NegotiationPhaseSetting.MajorVersion == currentSettings.NegotiationPhaseSetting.MajorVersion &&
                    this.NegotiationPhaseSetting.MinorVersion == currentSettings.NegotiationPhaseSetting.MinorVersion &&
                    this.NegotiationPhaseSetting.GuaranteedPowerClass == currentSettings.NegotiationPhaseSetting.GuaranteedPowerClass &&
                    this.NegotiationPhaseSetting.GuaranteedPowerValue == currentSettings.NegotiationPhaseSetting.GuaranteedPowerValue &&
                    this.NegotiationPhaseSetting.PotentialPowerClass == currentSettings.NegotiationPhaseSetting.PotentialPowerClass &&
                    this.NegotiationPhaseSetting.PotentialPowerValue == currentSettings.NegotiationPhaseSetting.PotentialPowerValue &&
                    (this.NegotiationPhaseSetting.ModulationDepth == currentSettings.NegotiationPhaseSetting.ModulationDepth ||
                     (this.NegotiationPhaseSetting.ModulationDepth != null && currentSettings.NegotiationPhaseSetting.ModulationDepth != null &&
                      this.NegotiationPhaseSetting.ModulationDepth.SequenceEqual(currentSettings.NegotiationPhaseSetting.ModulationDepth))) &&
                    (this.NegotiationPhaseSetting.ModulationCycles == currentSettings.NegotiationPhaseSetting.ModulationCycles ||
                     (this.NegotiationPhaseSetting.ModulationCycles != null && currentSettings.NegotiationPhaseSetting.ModulationCycles != null &&
                      this.NegotiationPhaseSetting.ModulationCycles.SequenceEqual(currentSettings.NegotiationPhaseSetting.ModulationCycles))) &&
                    this.NegotiationPhaseSetting.WPID == currentSettings.NegotiationPhaseSetting.WPID &&
                    this.NegotiationPhaseSetting.NotResonsnce == currentSettings.NegotiationPhaseSetting.NotResonsnce &&
                    this.NegotiationPhaseSetting.ForceACKonSrqEn == currentSettings.NegotiationPhaseSetting.ForceACKonSrqEn &&
                    this.NegotiationPhaseSetting.Accept8bitRP == currentSettings.NegotiationPhaseSetting.Accept8bitRP &&
                    this.NegotiationPhaseSetting.Accept24bitRP == currentSettings.NegotiationPhaseSetting.Accept24bitRP &&
                    this.NegotiationPhaseSetting.ForceACKonSrqResponse == currentSettings.NegotiationPhaseSetting.ForceACKonSrqResponse &&
                    this.NegotiationPhaseSetting.ForceNAKonSrqResponse == currentSettings.NegotiationPhaseSetting.ForceNAKonSrqResponse &&
                    this.CalibrationPhaseSetting.EnableCalibrationPhase == currentSettings.CalibrationPhaseSetting.EnableCalibrationPhase &&
                    this.CalibrationPhaseSetting.ForceSpecial3xNAKrACKResponseonRPP == currentSettings.CalibrationPhaseSetting.ForceSpecial3xNAKrACKResponseonRPP &&
                    this.CalibrationPhaseSetting.ForceACKResponseonRPP == currentSettings.CalibrationPhaseSetting.ForceACKResponseonRPP &&
                    this.CalibrationPhaseSetting.MaxNumberofNAKs == currentSettings.CalibrationPhaseSetting.MaxNumberofNAKs &&
                    this.CalibrationPhaseSetting.T_Power_Max_mode_1 == currentSettings.CalibrationPhaseSetting.T_Power_Max_mode_1 &&
                    this.CalibrationPhaseSetting.T_Power_Max_mode_2 == currentSettings.CalibrationPhaseSetting.T_Power_Max_mode_2 &&
                    this.PowerTransferPhaseSetting.T_Timeout_Max == currentSettings.PowerTransferPhaseSetting.T_Timeout_Max &&
                    this.PowerTransferPhaseSetting.T_Active == currentSettings.PowerTransferPhaseSetting.T_Active &&
                    this.PowerTransferPhaseSetting.T_Settle == currentSettings.PowerTransferPhaseSetting.T_Settle &&
                    this.PowerTransferPhaseSetting.T_Power_Max == currentSettings.PowerTransferPhaseSetting.T_Power_Max &&
                    this.PowerTransferPhaseSetting.InvertControlErrorValue == currentSettings.PowerTransferPhaseSetting.InvertControlErrorValue
                    )

                {
                    settingsChanged = true;
                }
            }
            return settingsChanged;
        }
    }

    /// <summary>
    /// Ping phase timings as doubles; all six take part in TPTPhaseSettings.Equals.
    /// </summary>
    public class TPTPingPhaseSettings
    {
        public double T_Ping;
        public double T_Terminate;
        public double T_First;
        public double T_Odi;
        public double T_Odt;
        public double T_Rat;

        public TPTPingPhaseSettings()
        {
            this.T_Ping = 65.0;
            this.T_Terminate = 28.0;
            this.T_First = 20.0;
            this.T_Odi = 500.0;
            this.T_Odt = 10000.0;
            this.T_Rat = 200.0;
        }
    }

    /// <summary>
    /// Identification phase settings. Only the two timing values take part in Equals;
    /// RespondTONegotiationBit, which defaults to false, does not.
    /// </summary>
    public class TPTIdPhaseSettings
    {
        public bool RespondTONegotiationBit;
        public double T_Next_Max;
        public double T_Max;

        public TPTIdPhaseSettings()
        {
            this.RespondTONegotiationBit = false;
            this.T_Next_Max = 22.0;
            this.T_Max = 170.0;
        }
    }

    /// <summary>
    /// Negotiation phase settings. The list fields hold the available choices and the Config fields
    /// hold one selected value; the default selections, "Default" and 256, are entries of their
    /// lists. Equals compares the lists but not the selections.
    /// </summary>
    public class TPTNegotiationPhaseSettings
    {
        public int ManufacturerCode;
        public int MajorVersion;
        public int MinorVersion;
        public int GuaranteedPowerClass;
        public int GuaranteedPowerValue;
        public int PotentialPowerClass;
        public int PotentialPowerValue;
        public List<string> ModulationDepth;
        public string ConfigModulationDepth;
        public List<int> ModulationCycles;
        public int ConfigModulationCycles;
        public bool WPID;
        public bool NotResonsnce;
        public bool ForceACKonSrqEn;
        public bool Accept8bitRP;
        public bool Accept24bitRP;
        public bool ForceACKonSrqResponse;
        public bool ForceNAKonSrqResponse;

        /// <summary>
        /// The defaults give equal guaranteed and potential values (class 0, value 30) and turn
        /// every flag off.
        /// </summary>
        public TPTNegotiationPhaseSettings()
        {
            this.ManufacturerCode = 0x10E;
            this.MajorVersion = 1;
            this.MinorVersion = 3;
            this.GuaranteedPowerClass = 0;
            this.GuaranteedPowerValue = 30;
            this.PotentialPowerClass = 0;
            this.PotentialPowerValue = 30;
            this.ModulationDepth = new List<string>() { "Default" };
            this.ConfigModulationDepth = "Default";
            // Order matters here: Equals uses SequenceEqual, so the same four values in another
            // order make settings unequal. The selected 256 is the first entry.
            this.ModulationCycles = new List<int>() { 256, 128, 512, 64 };
            this.ConfigModulationCycles = 256;
            this.WPID = false;
            this.NotResonsnce = false;
            this.ForceACKonSrqEn = false;
            this.Accept8bitRP = false;
            this.Accept24bitRP = false;
            this.ForceACKonSrqResponse = false;
            this.ForceNAKonSrqResponse = false;
        }
    }

    /// <summary>
    /// Calibration phase settings; all six fields take part in Equals.
    /// </summary>
    public class TPTCalibrationPhaseSettings
    {
        public bool EnableCalibrationPhase;
        public bool ForceSpecial3xNAKrACKResponseonRPP;
        public bool ForceACKResponseonRPP;
        public int MaxNumberofNAKs;
        public double T_Power_Max_mode_1;
        public double T_Power_Max_mode_2;


        /// <summary>
        /// The calibration phase starts disabled, with every force flag off.
        /// </summary>
        public TPTCalibrationPhaseSettings()
        {
            this.EnableCalibrationPhase = false;
            this.ForceSpecial3xNAKrACKResponseonRPP = false;
            this.ForceACKResponseonRPP = false;
            this.MaxNumberofNAKs = -1;
            this.T_Power_Max_mode_1 = 550.0;
            this.T_Power_Max_mode_2 = 2050.0;
        }
    }

    /// <summary>
    /// Power transfer phase settings; all five fields, including the inversion flag, take part in
    /// Equals.
    /// </summary>
    public class TPTPowerTransferPhaseSettings
    {
        public double T_Timeout_Max;
        public double T_Active;
        public double T_Settle;
        public double T_Power_Max;
        public bool InvertControlErrorValue;

        /// <summary>
        /// The defaults leave the control error value uninverted.
        /// </summary>
        public TPTPowerTransferPhaseSettings()
        {
            this.T_Timeout_Max = 1500.0;
            this.T_Active = 20.0;
            this.T_Settle = 5.0;
            this.T_Power_Max = 35000.0;
            this.InvertControlErrorValue = false;
        }
    }
}
