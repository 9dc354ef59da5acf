/*
 * Holds the tester section of the project configuration as public fields with their defaults, and
 * builds default notice entries on request. GetValmedexDefaultInitialization takes the dictionary
 * QIConfiguration gives and sets isActive on each entry from the state text; it neither reads nor
 * writes the valmedex field.
 */
using System.Collections.Generic;

namespace AppFrameWork.MOIConfiguration
{
    /// <summary>
    /// Tester section of the project configuration; the defaults follow QIConfiguration, which it
    /// replaces.
    /// </summary>
    public class TesterInputConfiguration
    {
        /// <summary>
        /// Starts empty and changes only by assignment from outside, since
        /// GetValmedexDefaultInitialization returns its dictionary without storing it here.
        /// </summary>
        public Dictionary<ValmedexNumber, Notals> valmedex = new Dictionary<ValmedexNumber, Notals>();
        public bool isOptimumCoilEnable = false;
        public bool isPtxSupportsMultiPings = false;
        public double kiActual_P1 = 0.0;
        public double kiActual_P2 = 0.0;
        public double kiActual_P3 = 0.0;
        public string prmcCode = "0x010E";
        public string ptmcCode = "0x010E";
        public string prmc_Ptmc_Source = "";
        public bool isExcludeDutPrmc = false;
        public bool isRandomPrmc = false;
        public bool isCoilPlacePopupEnabled = true;
        public bool isDUTPopupEnabled = true;
        public bool isEDSPopUpReq = false;
        public bool isSimpleMode = false;
        /// <summary>
        /// The seed is an int here, while RuntimeConfiguration carries it as text.
        /// </summary>
        public int randomSeed = 0;
        public bool ambientTempCheck = true;
        public double referenceResonance = 50.0;
        public double referenceQuality = 10.0;
        public int prxCloakWaitTime = 2;
        public string bdiValue = "30313235";
        public string nonceValue = "";
        public int repCount = 0;
        public int batteryCharge = 0;
        public int rpMode = 0;
        public bool is16bitRPForced = false;
        public string coilConfiguration_tpt_Imp = "";

        /// <summary>
        /// The default notices of the current app mode, all set active for "Active" and inactive
        /// for any other state.
        /// </summary>
        public Dictionary<ValmedexNumber, Notals> GetValmedexDefaultInitialization(string state)
        {
            Dictionary<ValmedexNumber, Notals> notals = QIConfiguration.Valmedex_Default_Initilization();
            // The match is exact and case-sensitive, so "active", an empty string or null leaves
            // every entry inactive.
            foreach (Notals notal in notals.Values)
                notal.isActive = state == "Active";
            return notals;
        }
    }
}
