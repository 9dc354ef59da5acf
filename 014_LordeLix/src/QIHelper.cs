using System;
using System.Collections.Generic;
using AppFrameWork;

namespace LordeLix
{
    /// <summary>
    /// Receiver-side (TPR) test state. The state and helpers both sides share are those of
    /// ElteNor.QIHelper; the app mode, spec version and custom-mode flag are its TPT-named fields
    /// under the names the TPR code uses.
    /// </summary>
    public class QIHelper : ElteNor.QIHelper
    {
        public static QIAppMode QIAppmode
        {
            get { return QIAppmodeTPT; }
            set { QIAppmodeTPT = value; }
        }
        public static QISpecVersion QI_Spec_Version
        {
            get { return QI_Spec_VersionTPT; }
            set { QI_Spec_VersionTPT = value; }
        }
        public static bool EnabledCustomMode
        {
            get { return EnabledCustomModeTPT; }
            set { EnabledCustomModeTPT = value; }
        }
        public static DutProfile _dutProfile = DutProfile.UNKNOWN;
        /// <summary>Set from the supported-profile licence list; a test is not run while it is set.</summary>
        public static bool License_Invalid = false;
        /// <summary>Set from the debug page: thermal test cases are skipped.</summary>
        public static bool skipExecution = false;
        public static BRIVATRATestExtensionFile brivatraTestDev_TPR = new BRIVATRATestExtensionFile();
        public static BRIVATRATestExtensionFile grlTestDev_TPR
        {
            get { return brivatraTestDev_TPR; }
            set { brivatraTestDev_TPR = value; }
        }
        public static TestControl grlBetaTestList = new TestControl();
        public static QIAppMode CustomVerCertitification = QIAppMode.UIMODE;
        public static DevType m_CommunicationProtocol = DevType.None;
        public static MPP_Coil_Modulation Custom_128Khz_coilMod = MPP_Coil_Modulation.Percent_75;
        public static MPP_Coil_Modulation Custom_360Khz_coilMod = MPP_Coil_Modulation.Voltage_18V;
        public static uint Modulation128_360_Base = 0;
        public static uint Modulation128_360_Depth = 0;
        public static uint Modulation128_360_threshold = 0;
        public static bool Is_ModulationValueChanged = false;
        public static bool AuthenticationEnabled = false;
        public static bool IsAutoEndNegEnabledInSetPktSeq = false;
        public static bool Is_EndNeg_Autoupdate_Enabled_TPR_128kHz = false;
        public static bool is_SpeficRequest_egpl_Autoupdate_Enabled = false;
        public static bool IsEnableRMSLog = false;
        public static bool IsEnableDMA2RMSLog = false;
        public static bool IsMPLA2OutputCSVEnabled_TPR = false;
        public static bool IsVrectMeasurementEnabled = false;
        public static bool isASKPktErrorEnabled = false;
        public static bool isCoilpkpkEnabled = false;
        public static bool isRectifiedAndReceivePower = false;
        public static bool isForceStopStreamerinCustomMode = false;
        public static bool isTestStopTimerEnabled = false;
        public static bool isVoltageLoopEnable = false;
        public static bool changeOfAppMode = false;
        public static bool changeOfDutProfile = false;
        public static string isTuningCapsEnabled = "";
        public static int MaximumGainPosition_25W = -1;
        public static int DUTslotNumber = 0;
        public static int UnpopulatedSlotUsed = -1;
        public static List<string> unpopulatedSlotnumbers = new List<string>();
        public static List<string> supportedPTxProps = new List<string>();
        public static int modeValueinCustomeMode = -1;
        public static int PrectOffset_MppTpr = 0;
        public static int x_FO_max = -1;
        public static int alphaFM = -1;
        public static int alphaFM_DC = -1;
        public static int g_Coil_tx = -1;
        public static int cRX_Status = -1;
        public static string diodeMode = "NA";
        public static string additionalInfoRectVal = "";
        public static string RandomPrmc = "";
        public static string PktStrQByte = "";
        public static string PktStrRByte = "";
        public static DateTime startTime = DateTime.Now;
        public static List<MsgType> PTx_ResponsePatterns_Errors = new List<MsgType>();
        public static HashSet<MsgType> PowerTransmitterDataPackets_C3 = new HashSet<MsgType>();
        public static HashSet<MsgType> PowerTransmitterDataPackets_MPP = new HashSet<MsgType>();

        /// <summary>The given value, or defaultValue when it is 0 (not read).</summary>
        public static int readingint(int value, int defaultValue)
        {
            return value != 0 ? value : defaultValue;
        }

        /// <summary>True when the custom mode is one of the MPP power profiles: the MP:TPR exerciser, whose
        /// spec-mode route sets only MPP custom modes, or one of the MPP profiles by name.</summary>
        public static bool IsMPPCustomMode()
        {
            return FWAppObj.FWHost.AppMode == AppModule.MPP_TPR || CustomVer == CustomModeVersion.MPP || CustomVer == CustomModeVersion.MPP15 || CustomVer == CustomModeVersion.MPP25
                || CustomVer == CustomModeVersion.APP || CustomVer == CustomModeVersion.APP15 || CustomVer == CustomModeVersion.APP25
                || CustomVer == CustomModeVersion.MPCPE || CustomVer == CustomModeVersion.MPCPM;
        }

        /// <summary>True when the custom (exerciser) mode is an APP power profile: MP:TPR's spec-mode route sets
        /// APP as V_2_1_App, or one of the APP profiles by name.</summary>
        public static bool IsExerciserAPPPowerProfile()
        {
            return CustomVer == CustomModeVersion.V_2_1_App || CustomVer == CustomModeVersion.APP || CustomVer == CustomModeVersion.APP15 || CustomVer == CustomModeVersion.APP25;
        }

        /// <summary>True when the DUT profile is an APP power profile.</summary>
        public static bool IsAPPPowerProfile()
        {
            return _dutProfile == DutProfile.APP || _dutProfile == DutProfile.APP15 || _dutProfile == DutProfile.APP25;
        }

        /// <summary>True when the selected Qi app mode is one of the MPP specifications.</summary>
        public static bool isMPPTPRQIAPPMode()
        {
            return QIAppmode == QIAppMode.MPP || QIAppmode == QIAppMode.MPP_V2_1 || QIAppmode == QIAppMode.MPP_V2_2
                || QIAppmode == QIAppMode.MPP_V2_2_1 || QIAppmode == QIAppMode.MPP_V2_3_0 || QIAppmode == QIAppMode.MPP_V2_3_1;
        }
    }

    /// <summary>Communication protocol of the device under test.</summary>
    public enum DevType
    {
        None,
        PCTx,
        MPPAT_UPP
    }
}
