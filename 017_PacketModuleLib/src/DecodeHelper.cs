/*
 * Holds process-wide static defaults for an app mode, spec version, phase flags, a test ID, an ADC
 * data selection and an operating frequency, readable and writable by any code without creating an
 * instance.
 */
using AppFrameWork;


namespace PacketModuleLib
{
    public static class DecodeHelper
    {

        public static QIAppMode DecodedAppmode = QIAppMode.e_1Watt;
        public static QISpecVersion DecodedSpecmode = QISpecVersion.e_1_3;
        public static bool DecodedIsCalibPhaseDone = false;
        /// <summary>
        /// Unlike the other phase flags here, this one starts true.
        /// </summary>
        public static bool DecodedIsReNegPhaseDone = true;
        public static string DecodedCurrentTestIDForOfflineLoading = "";
        public static bool DecodedisMPPRestrictedmode = false;
        public static bool DecodedisMPPNegPhaseCompleted = false;
        public static ADCDataControl DecodedADCData = ADCDataControl.eDataControl_Vrect ;
        public static OperatingFrequency MPP_TPT_OperatingFreq = OperatingFrequency.e_100_kHz;

        

        

    }
}
