/*
 * Holds process-wide mutable state that is set while decoding.
 * AppController.UpdateQiSpecVersionWrtCert reads DecodedAppmode, so that field must be set first.
 * The fields are plain statics with no locking, shared by all threads.
 */
using System;

namespace AppFrameWork
{
    public static class DecodeHelper
    {
        public static QIAppMode DecodedAppmode = QIAppMode.V_1_2_4;
        public static QISpecVersion DecodedSpecmode = QISpecVersion.V_1_0;
        public static Boolean DecodedIsCalibPhaseDone = false;
        public static Boolean isSrqEnLogged = false;
        public static Boolean DecodedIsReNegPhaseDone = true;
        public static String DecodedCurrentTestIDForOfflineLoading = "";
        public static Boolean DecodedisMPPRestrictedmode = false;
        public static Boolean DecodedisMPPNegPhaseCompleted = false;
        public static ADCDataControl DecodedADCData = ADCDataControl.None;
        public static OperatingFrequency MPP_TPT_OperatingFreq = OperatingFrequency._128kHz;       
    }
}
