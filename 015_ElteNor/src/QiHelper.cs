/*
 * Holds mutable public static test state that the whole program shares: app mode, spec version,
 * DUT profile, coil selection, load and RP settings, FOD factors, MPP report data and UI flags.
 * Stateless formatting and conversion helpers sit alongside it. Any code can read or write these
 * fields directly and there is no locking, so the last writer wins. Both IsCoilToBeAdded overloads
 * read QIAppmodeTPT and _dutProfileTPT, so those must be set before coil lists are built.
 * FormatTime relies on FormatNumber, which scales through ConvertToBaseUnits and lays out digits
 * according to NO_DECIMAL_DIGITS. Several helpers catch their own exceptions and return whatever
 * they had built, most of them logging through FWAppObj.FWHost.
 */
using AppFrameWork;
using ElteNor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;


namespace ElteNor
{
    /// <summary>
    /// Test state and helpers. Not a static class: LordeLix.QIHelper (the receiver-side copy) derives
    /// from it and shares this state.
    /// </summary>
    public class QIHelper
    {
        /// <summary>
        /// The parameterless IsCoilToBeAdded switches on this mode to decide which coil names to
        /// offer.
        /// </summary>
        public static QIAppMode QIAppmodeTPT = QIAppMode.UIMODE;
        public static QISpecVersion QI_Spec_VersionTPT = QISpecVersion.V_1_3;
        public static double _dCurrentLoad = 0.0;
        public static double _dCurrentresistiveload = 0.0;
        public static  double SS_Value = 0.0;
        /// <summary>
        /// Both IsCoilToBeAdded overloads read this profile. While it stays UNKNOWN, the
        /// parameterless overload returns only "All Coils", and the two-argument overload can match
        /// only in the Quavilor modes.
        /// </summary>
        public static DutProfile _dutProfileTPT = DutProfile.UNKNOWN;
        public static DutProfile FODtestCaseDecode = DutProfile.BPP;
        public static bool IsLoadHandleEnabled = false;
        public static bool IsFODTestEnabled = false;
        public static bool isFODWithNoLoadRamp = false;
        public static bool isMultiOffsetApiEnabled = false;
        public static CoilType FODtestCoilSelect = CoilType.Unknown;
        public static List<int> MultiRPOffsetValues = new List<int>();
        public static int SingleRPOffsetValues = 0;
        public static TestAction statusenum = TestAction.QIPROCESSCOMPLETED;
        public static bool EnableCoiloptimumPositionbtn = false;
        public static bool EnabledCustomModeTPT = false;
        public static bool IsPTphaseRP_Mode0_Replaced = false;
        public static int SignalStrengthvalue = 0;
        public static double SignalStrengthVoltage = 0.0;
        public static DateTime timeforSSvalue = DateTime.Now;
        public static Queue<byte> SSvaluevalidation = new Queue<byte>();
        public static int LastpktCount = 0;
        public static CoilType SelectedcoilTypeinFW = CoilType.WPC_COIL;
        public static CoilType PreviousSelectedcoilTypeinFW = CoilType.WPC_COIL;
        public static CoilType connectedCoilType = CoilType.Unknown ;
        public static bool IsPingenabled = false;
        public static bool IsTestCaseModeExecuted = false;
        public static string LoadConfigJSON_FileName = "";
        public static bool CustomEnableRetryControl = true;
        public static bool EnableMaskingpackets = false;
        public static bool EnableLossTable = false;
        public static bool EnableMaxpowerProp = false;
        public static bool EnableGuaranteedpower = false;
        public static string CurrentTestID = "";
        public static string CurrentTestIDForOfflineLoading = "";
        public static GetDutCap objgetCap = new GetDutCap();
        public static bool IsGetCapsValUpdated = false;
        public static bool EnableMaxpowerProp_UI = false;
        public static bool EnableGuaranteedpower_UI = false;
        public static int MaxpowerProp_UI = 5;
        public static int Guaranteedpower_UI = 5;
        public static bool UserSetSRQGP = false;
        public static bool UserSetSRQMP = false;
        public static int MaximumGainPosition = -1;
        public static bool EnableAuthMsgLog = false;
        public static CustomModeVersion CustomVer = CustomModeVersion.Custom_V16_Version;
        public static bool IsFOD_1_3Enabled = false;
        public static double PotentialPowerValue = 5.0;
        public static ModeFieldValues Custom_SelectedRpModeVal= ModeFieldValues.mode_0_value;
        public static double CustomLightLoadValue = -1;
        public static bool Is_EndNeg_Autoupdate_Enabled = false;
        public static bool RPPBitDisable = false;
        public static int RPPStartMin_mW = 0;
        public static bool RPPStartMin_Positive_Negative = false;
        public static int RPPStoptMax_mW = 0;
        public static bool RPPStopMin_Positive_Negative = false;
        public static bool IsAutoCoilDetectionEnabled = false;
        public static bool propertyBagAutoCoilDetection = false;
        public static bool stopTestCase_CoilDetectionMismatch = false;
        public static int RP_Offset = 0;
        public static bool Custom_load_PTphase = true;
        public static bool test_Skipvalidation = false;
        public static int RP_Mode = 0;
        public static bool isRpSet = false;
        public static int FOD_Qf = 20;
        public static int FOD_Rf = 90;
        public static bool isUserSetFodQf = false;
        public static bool isUserSetFodRf = false;
        public static bool RP_Adjustment_Enabled = false;
        /// <summary>
        /// Default load-stepping settings: a step of 10 every 1000, between a minimum of 50 and a
        /// maximum of 1000, over a duration of 600. This class does not fix their units.
        /// </summary>
        public static double StepLoad = 10;
        public static double StepTime = 1000;
        public static double MaximumLoad = 1000;
        public static double MinimumLoad = 50;
        public static double TestDuration = 600.0;
        public static bool IsCustomModeThermoMuxEnabled = false;
        public static bool RP_Customtiming = false;
        public static bool RP_Defaulttiming_Config = true;
        /// <summary>
        /// Coil names offered for the Quavilor modes. Both lists hold the same two entries, and
        /// IsCoilToBeAdded matches them against a coil's enum description text.
        /// </summary>
        public static readonly List<string> Quavilor_v_1_1_Coils = new List<string>() {  "TPR_PP1A (TPR_MP1A)", "TPR_THERMAL_PP (TPR_THERMAL_5W)" };
        public static readonly List<string> Quavilor_v_2_0_Coils = new List<string>() {  "TPR_PP1A (TPR_MP1A)", "TPR_THERMAL_PP (TPR_THERMAL_5W)" };

        
        /// <summary>
        /// Coil name lists per spec version and profile. Over the V1.2.4 lists, the V1.3 lists add
        /// TPR_4 (BPP) and TPR_MP4 (EPP). For IsCoilToBeAdded(CoilType, QIAppMode) to match, an
        /// entry must equal the text EnumHelper.GetEnumDescription returns for the coil. readonly
        /// only stops reassignment; the list contents stay mutable.
        /// </summary>
        public static readonly List<string> V_1_3_BPP_Coils = new List<string>() { "TPR_1A", "TPR_1B", "TPR_1C", "TPR_1D", "TPR_1E", "TPR_3", "TPR_4", "TPR_5", "TPR_6", "TPR_THERMAL_5W" };
       public static readonly List<string> V_1_3_EPP_Coils = new List<string>() { "TPR_7", "TPR_1F", "TPR_MP1A", "TPR_MP1B", "TPR_MP1C", "TPR_MP3", "TPR_MP4","TPR_THERMAL_15W" };
       public static readonly List<string> V_1_2_4_BPP_Coils = new List<string>() { "TPR_1A", "TPR_1B", "TPR_1C", "TPR_1D", "TPR_1E", "TPR_3", "TPR_5", "TPR_6", "TPR_THERMAL_5W" };
       public static readonly List<string> V_1_2_4_EPP_Coils = new List<string>() { "TPR_7", "TPR_1F", "TPR_MP1A", "TPR_MP1B", "TPR_MP1C", "TPR_MP3","TPR_THERMAL_15W" };

        /// <summary>
        /// In this class only the parameterless IsCoilToBeAdded reads this list; the two-argument
        /// overload accepts any coil in MPP mode without consulting it.
        /// </summary>
        public static readonly List<string> MPP_Coils = new List<string>() { "TPT_MPP1" };
        /// <summary>
        /// Holds 21 message types: XID_Req_08 through XID_Req_16 and XRP_Res_1A through XRP_Res_1F.
        /// </summary>
        public static readonly List<MsgType> allReservedMessageList = new List<MsgType>()
        {
            MsgType.XID_Req_08,
            MsgType.XID_Req_09,MsgType.XID_Req_0A,MsgType.XID_Req_0B,MsgType.XID_Req_0C,MsgType.XID_Req_0D,MsgType.XID_Req_0E,MsgType.XID_Req_0F,
            MsgType.XID_Req_10,MsgType.XID_Req_11,MsgType.XID_Req_12,MsgType.XID_Req_13,MsgType.XID_Req_14,MsgType.XID_Req_15,MsgType.XID_Req_16,
            MsgType.XRP_Res_1A,MsgType.XRP_Res_1B,MsgType.XRP_Res_1C,MsgType.XRP_Res_1D,MsgType.XRP_Res_1E,MsgType.XRP_Res_1F
        };
        public static int getCertOffset = 0;
        public static bool isFastFskEnabled = false;
        public static int rp2Count = 0;
        public static bool IsCalibrationPhaseCompleted = false;
        public static bool DisCalibphaseinExermodeboolena = false;
        public static Phase_Type BSUTCurrentPhase = Phase_Type.QI_NEGOTIATION_PHASE;
        public static bool IsRenegotiationPhaseCompleted = true;
        /// <summary>
        /// Both dictionaries start as null and stay null until something assigns them, so readers
        /// must check before indexing.
        /// </summary>
        public static Dictionary<ProbingChannels, double> MultipliedFactor_V = null;
        public static Dictionary<CoilType, double> CoilOptimumPosition = null;
        public static ADCDataControl ADCData = ADCDataControl.unknown;
        public static bool TriggerMsg = false;
        public static MsgType TriggerMsgType = MsgType.Unknown;
        public static bool IsSlotMaskUpdated = false;
        public static int iSlotMaskVal = 0;
        public static bool IsFullLoadResistanceApplied = false;
        public  static bool isNegotiateGpBasedOnPp = false;
        /// <summary>
        /// Sets how many mantissa digits FormatNumber writes, and also where it looks for the
        /// exponent (NO_DECIMAL_DIGITS + 5). Changing it affects every formatted value in the
        /// program. Keep it at 2 or more, because the decimal-point shifts reinsert the point at
        /// index 2 or 3.
        /// </summary>
        public static int NO_DECIMAL_DIGITS = 8;
        public static bool ssCheckForTestcases = true;
        public static QIConfiguration qIConfiguration = new QIConfiguration();
        public static List<string> supportedProps = new List<string>();
        public static List<string> supportedSRQProps = new List<string>();
        public static List<string> supportedADCProps = new List<string>();
        public static bool resetConfigureRefQ_Factor = false;
        public static bool resetConfigureResonanse_Freq = false;
        public static bool EnabledResistiveLoad = false;
        public static bool EnableOverVoltage = false;
        public static int PreviousValueUIUnderVotlage = 1000;
        public static int PreviousValueUIPingThVotlage = 1200;
        public static bool PPDE_Switch_VoltRange_to10V = false;
        public static bool PPDE_Switch_VoltRange_to20V = false;



        public static bool isMPPNegPhaseCompleted = false;
        public static bool isMPPRestrictedmode = false;
        public static double Curr_operatingFreq = 0.00;
        public static Dictionary<MPP_ReportDataFields, string> MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();
        public static bool update_MPPDecoderto_V2 = false;
        public static int mppFODOffset = 0;
        public static int mppGuranteedPower = 0;

        public static bool IsCloakPhaseEntered = false;
        public static string additionalInfoRpp = "";
        public static bool disableCalibrationPhaseTimeout = false;
        public static bool enableFop256CyclesAssertion = false;
        public static double maxPower_MPTPT = 0;
        public static bool prxChargeStatus_support_MPTPT = false;
        public static bool prxPLAP_support_MPTPT = false;
        public static bool prxID_support_MPTPT = false;
        public static bool prxEDS_support_MPTPT = false;
        public static string CurrentShortTestCaseName = "";
        public static QIAppMode CustomModeCertification = QIAppMode.UIMODE;
        public static bool isUserNotifyMandatory = false;
        public static bool IsTimerReq = false;
        public static bool IsDutdetected = false;
        public static bool IsExternalLoadReq = false;
        public static AppFrameWork.WebAppModels.UserNotify userNotify = new AppFrameWork.WebAppModels.UserNotify();
        public static List<string> groupTestcaseNamelist = new List<string>();
        public static BRIVATRATestExtensionFile brivatraTestDev_TPT = new BRIVATRATestExtensionFile();
        /// <summary>
        /// A second name for brivatraTestDev_TPT. Reads and writes go to the same field, so both
        /// names always see the same object.
        /// </summary>
        public static BRIVATRATestExtensionFile grlTestDev_TPT
        {
            get { return brivatraTestDev_TPT; }
            set { brivatraTestDev_TPT = value; }
        }
        public static TestControl grlBetaTestList_TPT = new TestControl();
        public static string PLAPowParams = "";
        public static string PTxPowInfo = "";
        public static string ssValForAddInfo = "";
        public static string PingGenerationMechanism = "";
        public static int pattern_128kHz = 0;
        public static int pattern_360kHz = 0;
        public static bool enableDither = false;
        public static bool is_phase_corr = false;
        /// <summary>Phase correction in degrees, set from the debug page together with is_phase_corr.</summary>
        public static double phase_corr_deg = 0;
        public static bool TPTExerciserCtrlCfg = false;
        public static bool MSSsuccess = false;
        public static bool isQandFcsv = false;
        public static bool isFsmeasurementLogging = false;
        public static bool enableVCTXDataOnComplianceTest = false;
        public static bool dPlossDelayedCommit = false;
        public static double pingVoltage128KHZ = 0;
        public static bool TPT50WConfigControl = false;
        public static bool IsMPLA2OutputCSVEnabled_TPT = false;
        public static List<AssersionMsg> tuningValueTPT = new List<AssersionMsg>();
        /// <summary>
        /// ResettingChartModel restores this -1 value.
        /// </summary>
        public static double cTX_ClampData = -1;
        public static AdditionalTestDetails AdditionalTestInfo = new AdditionalTestDetails();

        /// <summary>
        /// Clears the transmitter-side power chart data (tuning assertions and clamp value).
        /// </summary>
        public static void ResettingChartModel()
        {
            // A new list is assigned instead of clearing the old one. Any code still holding the
            // previous list keeps its entries and does not see later additions.
            tuningValueTPT = new List<AssersionMsg>();
            cTX_ClampData = -1;
        }


        /// <summary>
        /// Maps a revision code to text: 0, 1 and 2 give "Revision 1.0", "Revision 2.0" and
        /// "Revision 3.0". Any other value, including negatives, gives "Reserved".
        /// </summary>
        public static string GetSpecRevision(int Value)
        {
            string strRetValue = string.Empty;
            try
            {
                if (Value == 0x00)
                    strRetValue = "Revision 1.0";
                else if (Value == 0x01)
                    strRetValue = "Revision 2.0";
                else if (Value == 0x02)
                    strRetValue = "Revision 3.0";
                else
                    strRetValue = "Reserved";
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"BrivatraUsbPDControllerLib : UsbPDHelper -> GetSpecRevision()" + e);
            }
            return (strRetValue);
        }
        /// <summary>
        /// V_1_3 and V13_HIGH_ACCURACY share the short name V13, and the two Quavilor modes become
        /// FWC1 and FWC2. Any mode not listed falls back to its enum name, so MPP gives "MPP".
        /// </summary>
        public static string getShotNameForAppMode(QIAppMode qIApp)
        {
            string str = "";
            switch (qIApp)
            {
                case QIAppMode.V_1_2_4:
                    {
                        str = "V124";
                        break;
                    }
                case QIAppMode.V_1_3:
                    {
                        str = "V13";
                        break;
                    }
                case QIAppMode.V13_HIGH_ACCURACY:
                    {
                        str = "V13";
                        break;
                    }
                case QIAppMode.Quavilor_V_1_1:
                    {
                        str = "FWC1";
                        break;
                    }
                case QIAppMode.Quavilor_V_2_0:
                    {
                        str = "FWC2";
                        break;
                    }
                default:
                    {
                        str = qIApp.ToString();
                        break;
                    }
            }
            return str;
        }

        /// <summary>
        /// Reverses the order of the low iNoOfBits bits of iInput: bit i moves to bit (iNoOfBits -
        /// 1 - i), and higher input bits are dropped. Example: 0b0011 with 4 bits gives 0b1100
        /// (12), while the same input with 8 bits gives 0b11000000 (192). With iNoOfBits of 0 or
        /// less the loop does not run and 0 is returned.
        /// </summary>
        public static uint ReverseNumber(uint iInput, int iNoOfBits)
        {
            uint uiRetVal = 0;
            try
            {
                //Swipe the bit one by one to reverse the number
                int iNegCnt = iNoOfBits - 1;
                for (int iIter = 0; iIter < iNoOfBits; iIter++)
                {
                    uint uiMask = 0x01;
                    // Extracts bit iIter and ORs it into the mirrored position held by iNegCnt,
                    // which counts down from iNoOfBits - 1 as iIter counts up.
                    uint uiVal = (iInput >> iIter) & uiMask;
                    uiRetVal |= uiVal << (iNegCnt);
                    iNegCnt--;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, @"ModuleHelper : ReverseNumber() : ", ex);
            }
            return uiRetVal;
        }

        /// <summary>
        /// Formats uiNum as uppercase hex with a 0x prefix. A non-negative iBitCnt pads to the
        /// number of hex digits that many bits need. A negative iBitCnt chooses the width from the
        /// size of the value instead.
        /// </summary>
        public static string GetHexString(uint uiNum, int iBitCnt)
        {
            string strNum = "";
            try
            {
                if (iBitCnt >= 0)
                {
                    // Rounds the bit count up to whole hex digits: 10 bits gives 10 / 4 = 2 with
                    // remainder 2, so 3 digits, and 0x2A becomes 0x02A. PadLeft never truncates,
                    // so a value wider than the bit count keeps all its digits. iBitCnt 0 adds no
                    // padding, so 0 prints as 0x0.
                    int iCnt = iBitCnt / 4;
                    if (((iBitCnt % 4) > 0)) iCnt++;

                    strNum = uiNum.ToString("X").PadLeft(iCnt, '0');
                    strNum = "0x" + strNum;
                }
                else
                {

                    // Pads to an even digit count: values up to 0xFF get 2 digits, up to 0xFFFF
                    // get 4, up to 0xFFFFFF get 6, and all others get 8. For example, 0x12345
                    // becomes 0x012345.
                    int iSeg = 2;
                    if (uiNum <= 0xFF)
                        iSeg = 2;
                    else if (uiNum <= 0xFFFF)
                        iSeg = 4;
                    else if (uiNum <= 0xFFFFFF)
                        iSeg = 6;
                    else if (uiNum <= 0xFFFFFFFF)
                        iSeg = 8;
                    else
                        iSeg = 10;
                    strNum = uiNum.ToString("X").PadLeft(iSeg, '0');
                    strNum = "0x" + strNum;
                }
            }
          
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, @"BrivatraUsbPDControllerLib : UsbPDHelper -> GetHexString() -> " , ex);
            }
            return strNum;
        }
        /// <summary>
        /// Logs at Error level and passes ex through as given.
        /// </summary>
        public static void WriteDebugLog(string str, Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, str, ex);
        }
        /// <summary>
        /// Reads 8 bits of idata, going down from bit position offset, as a binary fraction: bit
        /// offset weighs 1/2, the next lower bit 1/4, and so on down to 1/256. Example: idata
        /// 0b11000000 with offset 7 gives 0.5 + 0.25 = 0.75. Bits above offset are ignored.
        /// Positions below bit 0 add nothing, because C# masks a negative shift count to its low
        /// five bits: shifts of -1 to -7 become 31 to 25 and leave 0.
        /// </summary>
        public static double getBianryfraction(byte idata, int offset)
        {
            double value = 0;
            int j = offset;
            for (int i = 0; i < 8; i++)
            {
                byte temp = (byte)((idata >> j) & 1);
                // The divisor is 2^(offset + 1 - j): 2 when j = offset, 4 when j = offset - 1, and
                // up to 256 on the eighth pass.
                value += temp / Math.Pow(2, offset + 1 - j);
                j--;
            }
            return value;
        }
        /// <summary>
        /// Splits each 32-bit value into four bytes, least significant first, so 0x11223344 becomes
        /// 44 33 22 11. Any exception, such as a null list, is swallowed, and the bytes gathered so
        /// far are returned (an empty list for null).
        /// </summary>
        public static List<byte> ConvertUNITtoBYTE(List<uint> dataobjs)
        {
            List<byte> returndata = new List<byte>();
            try
            {
                for (int i = 0; i < dataobjs.Count; i++)
                {
                    returndata.Add((byte)(dataobjs[i] & 0xFF));
                    returndata.Add((byte)((dataobjs[i] >> 8) & 0xFF));
                    returndata.Add((byte)((dataobjs[i] >> 16) & 0xFF));
                    returndata.Add((byte)((dataobjs[i] >> 24) & 0xFF));
                }
            }
            catch (Exception)
            {
            }
            return returndata;
        }
        /// <summary>
        /// Twos complement
        /// </summary>
        /// <param name="inum"></param>
        /// <returns></returns>
        public static int TwosCompliement(int inum)
        {
            // Invert-and-add-one is arithmetic negation: 5 gives -5 and -5 gives 5. int.MinValue
            // wraps back to itself unless the code is compiled as checked.
            int ret = 0;
            //Twos complement
            ret = ~inum;
            ret = ret + 0x01;
            return ret;
        }
        /// <summary>
        /// Converting twos complement to integer
        /// </summary>
        /// <param name="rawValue"></param>
        /// <returns></returns>
        public static int ConvertTwosComplementByteToInteger(byte rawValue)
        {
            // Treats the byte as a signed 8-bit value in the range -128 to 127. When the top bit
            // is set, (rawValue - 1) is inverted and cut to a byte to get the magnitude: 0xFF
            // gives ~254 -> 0x01 -> -1, and 0x80 gives ~127 -> 0x80 = 128 -> -128.
            if ((rawValue & 0x80) == 0)
            {
                // MSB is clear, 7 bit value is simple binary value
                return rawValue;
            }
            else
            {
                // MSB is set, 7 bit value in twos compliment format
                return (byte)(~(rawValue - 0x01)) * -1;
            }
        }

        /// <summary>
        /// Formats the time.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="inUnits">The in units.</param>
        /// <returns></returns>
        public static string FormatTime(double value, Units inUnits)
        {
            // Strips the sign first so that FormatNumber picks the unit prefix from the magnitude,
            // then appends "S". Example: -1.5 with Units.MILLI gives "-1.50000000 mS" at the
            // default 8 digits. If FormatNumber returns an empty string, the result is just "S".
            bool IsNegative = false;
            if (value < 0)
            {
                IsNegative = true;
                value *= -1;
            }

            string str = FormatNumber(value, inUnits);
            if (IsNegative)
            {
                str = "-" + str + "S";
            }
            else
            {
                str = str + "S";
            }

            return str;
        }

        /// <summary>
        /// Format the number to bring out a user friendly value to display. Typically it is used for measurements like 
        /// Volts, Amps, KHz, mKHz, optbandwidth, time, percentages, ohms, etc.,
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="inUnits">Input value units (Assumed base units is in X and applied required multiplier to convert into Milli Scale, if it is in Giga
        ///  Scale convert it to no scale or to request scale by##</param>
        /// <returns></returns>
        public static string FormatNumber(double value, Units inUnits)
        {
            // Converts the value to base units and writes it in scientific form with
            // NO_DECIMAL_DIGITS mantissa digits. It then moves the decimal point and appends an SI
            // prefix so the mantissa lies between 1 and 999. Negative values are formatted as
            // their magnitude with a leading "-", so the layout logic only ever sees non-negative
            // numbers.
            string newNum = "";
            if (value < 0)
                return "-" + FormatNumber(-value, inUnits);
            try
            {
                double newValue = value;

                // Percent and KPercent skip scaling; every other unit is turned into a plain
                // base-unit value first.
                if (inUnits != Units.KPercent && inUnits != Units.Percent)
                {
                    newValue = ConvertToBaseUnits(value, inUnits);
                }

                string strSample = "";
                strSample = strSample.PadRight(NO_DECIMAL_DIGITS, '0');
                // With 8 digits the pattern is 0.00000000E+0, so 1500 becomes "1.50000000E+3". The
                // exponent sign sits at index 11 and the exponent digits start at index 12, which
                // are the positions iExpPosition - 2 and iExpPosition - 1 address.
                newNum = newValue.ToString("0." + strSample + "E+0");

                // Text shorter than the full mantissa-plus-exponent layout, such as NaN or
                // infinity, is logged and gives an empty string.
                int iExpPosition = NO_DECIMAL_DIGITS + 5;
                if (newNum.Length < iExpPosition)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Invalid value passed : " + value.ToString() + ", Modified : " + newNum);
                    return "";
                }

                int iPowerofTen = 0;

                // Takes the substring from the first exponent digit. The exponent is not padded,
                // so it can be one or two digits, such as "3" or "12"; its sign is read separately
                // below.
                if (!int.TryParse(newNum.Substring(iExpPosition - 1), out iPowerofTen))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Invalid exponential power : " + newNum);
                    return "";
                }

                // Index 10 (iExpPosition - 3) holds the "E", and every case removes from there to
                // the end. Cases that shift the point first remove the "." at index 1, then
                // reinsert it at index 2 (one place right) or index 3 (two places). This keeps the
                // length unchanged and the "E" at the same index.
                StringBuilder strBuilder = new StringBuilder(newNum);

                if (newNum[iExpPosition - 2] == '+')
                {
                    // For positive exponents, the exponent mod 3 decides the shift and the
                    // exponent div 3 decides the prefix. Examples: 1.5E+4 becomes "15.0000000 K"
                    // and 1.5E+8 becomes "150.000000 M". Exponents of 12 or more match no case,
                    // and the raw scientific string is returned.
                    switch (iPowerofTen)
                    {
                        // Zero formats as 0.00000000E+0, lands here with no prefix, and gives
                        // "0.00000000".
                        case 0:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 1:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(2, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 2:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(3, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 3:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" K");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 4:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(2, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" K");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 5:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(3, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" K");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 6:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" M");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 7:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(2, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" M");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 8:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(3, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" M");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 9:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" G");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 10:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(2, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" G");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 11:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(3, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" G");
                                newNum = strBuilder.ToString();
                                break;
                            }
                    }
                }
                else
                {
                    // For negative exponents, the point moves right by (3 - exponent mod 3) mod 3
                    // places, and the prefix is m, µ, n, p or f. Example: 0.15 is 1.5E-1 and
                    // becomes "150.000000 m", and 0.015 becomes "15.0000000 m". Exponents below
                    // -15 match no case and stay in scientific form.
                    switch (iPowerofTen)
                    {
                        case 0:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 1:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(3, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" m");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 2:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(2, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" m");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 3:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" m");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 4:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(3, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" µ");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 5:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(2, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" µ");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 6:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" µ");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 7:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(3, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" n");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 8:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(2, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" n");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 9:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" n");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 10:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(3, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" p");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 11:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(2, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" p");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 12:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" p");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 13:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(3, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" f");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 14:
                            {
                                strBuilder.Remove(1, 1);
                                strBuilder.Insert(2, '.');
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" f");
                                newNum = strBuilder.ToString();
                                break;
                            }
                        case 15:
                            {
                                strBuilder.Remove(iExpPosition - 3, newNum.Length - (iExpPosition - 3));
                                strBuilder.Append(" f");
                                newNum = strBuilder.ToString();
                                break;
                            }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged, and whatever newNum held at that moment is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "ModuleHelper : FormatNumber() : ", e);
            }

            return newNum;
        }

        /// <summary>
        /// Converts the value to base units. Base units is basically Power of None
        /// </summary>
        /// <param name="value">Input value</param>
        /// <param name="inUnits">input units</param>
        /// <returns></returns>
        public static double ConvertToBaseUnits(double value, Units inUnits)
        {
            // Multiplies by the power of ten each prefix stands for, so 2.5 KILO gives 2500 and 3
            // MICRO gives 0.000003. Gamma scales by 1E9. KPercent, and any unit without a case
            // (including Percent), passes through unchanged.
            double newValue = 0;
            switch (inUnits)
            {
                case Units.Gamma:
                    {
                        newValue = value * 1E9;
                        break;
                    }
                case Units.MEGA:
                    {
                        newValue = value * 1E6;
                        break;
                    }
                case Units.KILO:
                    {
                        newValue = value * 1E3;
                        break;
                    }
                case Units.KPercent:
                    {
                        newValue = value * 1;
                        break;
                    }
                case Units.MILLI:
                    {
                        newValue = value * 1E-3;
                        break;
                    }
                case Units.MICRO:
                    {
                        newValue = value * 1E-6;
                        break;
                    }
                case Units.NANO:
                    {
                        newValue = value * 1E-9;
                        break;
                    }
                case Units.PICO:
                    {
                        newValue = value * 1E-12;
                        break;
                    }
                case Units.FEMTO:
                    {
                        newValue = value * 1E-15;
                        break;
                    }
                default:
                    {
                        newValue = value;
                        break;
                    }
            }

            return newValue;
        }
        /// <summary>
        /// Timer Delay
        /// </summary>
        /// <param name="DelayInMilliSec"></param>
        public static void TimerDelay(int DelayInMilliSec)
        {
            // Busy-waits on the calling thread until the wall clock passes the end time, keeping a
            // CPU core busy without yielding. Timing follows DateTime.Now, so its resolution sets
            // the real delay. A negative delay returns at once, and zero returns as soon as the
            // clock ticks past the start.
            DateTime st = DateTime.Now;
            DateTime et = st.AddMilliseconds(DelayInMilliSec);
            while (true)
            {
                if (DateTime.Now > et)
                    break;
            }
        }

        /// <summary>
        /// KeyByValue
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="W"></typeparam>
        /// <param name="dict"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static T KeyByValue<T, W>(Dictionary<T, W> dict, W val)
        {
            // A linear reverse lookup: returns the key of the first entry, in enumeration order,
            // whose value equals val under EqualityComparer<W>.Default. With no match it returns
            // default(T), such as 0, null or enum value 0, which cannot be told apart from a real
            // key of that value. A null dictionary throws.
            T key = default(T);
            foreach (KeyValuePair<T, W> pair in dict)
            {
                if (EqualityComparer<W>.Default.Equals(pair.Value, val))
                {
                    key = pair.Key;
                    break;
                }
            }
            return key;
        }

        /// <summary>
        /// updateTechDevopsMsgTypes
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public static MsgType updateTechDevopsMsgTypes(byte header)
        {
            // Starts from a plain cast of the header byte to MsgType, then replaces six header
            // values (0xA6, 0xA7, 0xE6, 0xE7, 0xFC, 0xFD) with the named MPP report types. Every
            // other header keeps the raw cast, which yields an undefined MsgType value if no
            // member has that number.
            MsgType msgtype;
            msgtype = (MsgType)header;

            if (header == 0xA6)
                msgtype = MsgType.MPPNDevOP_ReportQ2_Offset;
            else if (header == 0xA7)
                msgtype = MsgType.MPPNDevOP_ReportQ2_MP;
            else if (header == 0xE6)
                msgtype = MsgType.MPP_REPORTQ2_OFFSET;
            else if (header == 0xE7)
                msgtype = MsgType.MPP_REPORTQ2_MP;
            else if (header == 0xFC)
                msgtype = MsgType.MPP_ReportQ2_Offset_V2;
            else if (header == 0xFD)
                msgtype = MsgType.MPP_ReportQ2_MP_V2;

            return msgtype;
        }




        /// <summary>
        /// Add the coil incase or restricted mode and Selected appmode in cooil based on App mode or ssworspec
        /// </summary>
        /// <param name="selectedCoil"></param>
        /// <param name="appmode"></param>
        /// <returns></returns>
        public static bool IsCoilToBeAdded(CoilType selectedCoil, QIAppMode appmode)
        {
            // Decides whether one coil fits the given mode and the shared _dutProfileTPT by
            // matching its EnumHelper.GetEnumDescription text against the name lists. Quavilor
            // modes ignore the profile. V_1_2_4 and the V1.3 modes use the BPP list for BPP, and
            // only the EPP list for EPP or Full_MPP_Profile; the parameterless overload offers
            // both lists. In MPP mode any coil passes when the profile is MPP. UIMODE, BSUT_MPP
            // and other modes return false.
            bool IsFound = false;
            string str = EnumHelper.GetEnumDescription(selectedCoil);
            if (appmode == QIAppMode.Quavilor_V_1_1   && Quavilor_v_1_1_Coils.Contains(str))
            {
                IsFound = true;
            }
            else if (appmode == QIAppMode.Quavilor_V_2_0 && Quavilor_v_2_0_Coils.Contains(str))
            {
                IsFound = true;
            }
            else if (appmode == QIAppMode.V_1_2_4 && _dutProfileTPT == DutProfile.BPP && V_1_2_4_BPP_Coils.Contains(str))
            {
                IsFound = true;
            }
            else if (appmode == QIAppMode.V_1_2_4 && (_dutProfileTPT == DutProfile.EPP || _dutProfileTPT == DutProfile.Full_MPP_Profile) && V_1_2_4_EPP_Coils.Contains(str))
            {
                IsFound = true;
            }
            //updating V13_HIGH_ACCURACY as well similar as V13 mode
            else if ((appmode == QIAppMode.V_1_3 || appmode == QIAppMode.V13_HIGH_ACCURACY) && _dutProfileTPT == DutProfile.BPP && V_1_3_BPP_Coils.Contains(str))
            {
                IsFound = true;
            }
            else if ((appmode == QIAppMode.V_1_3 || appmode == QIAppMode.V13_HIGH_ACCURACY) && (_dutProfileTPT == DutProfile.EPP || _dutProfileTPT == DutProfile.Full_MPP_Profile) && V_1_3_EPP_Coils.Contains(str))
            {
                // Reached only for EPP or Full_MPP_Profile. A coil described as "TPR_1A" fails
                // here even in V1.3 mode, because that name is only in the BPP list.
                IsFound = true;
            }
            else if (appmode == QIAppMode.MPP && _dutProfileTPT == DutProfile.MPP)
            {
                IsFound = true;
            }

            return IsFound;
        }
        /// <summary>
        /// If it is Restricted mode
        /// </summary>
        /// <returns></returns>
        public static List<string> IsCoilToBeAdded()
        {
            // Builds a fresh list on each call for the current QIAppmodeTPT and _dutProfileTPT,
            // always starting with "All Coils", so callers may change it without touching the
            // static lists. Example: V_1_3 with an EPP profile gives "All Coils" plus 10 V1.3 BPP
            // names and 8 V1.3 EPP names, 19 entries in all. Any combination without a matching
            // branch returns just "All Coils": for example BSUT_MPP, an UNKNOWN profile, or a mode
            // outside the switch.
            List<string> list_of_coils_TPT = new List<string>() { "All Coils" };
            switch (QIAppmodeTPT)
            {
                case QIAppMode.UIMODE:
                    {
                        // UI mode offers the V1.2.4 BPP names, and only for a BPP profile.
                        if (_dutProfileTPT == DutProfile.BPP)
                        {
                            list_of_coils_TPT.AddRange(V_1_2_4_BPP_Coils);
                        }
                        break;
                    }
                case QIAppMode.V_1_2_4:
                    {
                        if (_dutProfileTPT == DutProfile.BPP)
                        {
                            list_of_coils_TPT.AddRange(V_1_2_4_BPP_Coils);
                        }
                        if (_dutProfileTPT == DutProfile.EPP || _dutProfileTPT == DutProfile.Full_MPP_Profile)
                        {
                            // EPP and Full_MPP_Profile get the BPP names followed by the EPP
                            // names, so BPP coils stay selectable.
                            list_of_coils_TPT.AddRange(V_1_2_4_BPP_Coils);
                            list_of_coils_TPT.AddRange(V_1_2_4_EPP_Coils);
                        }
                        break;
                    }
                case QIAppMode.V_1_3:
                case QIAppMode.V13_HIGH_ACCURACY:
                    {
                        if (_dutProfileTPT == DutProfile.BPP)
                        {
                            list_of_coils_TPT.AddRange(V_1_3_BPP_Coils);
                        }
                        if (_dutProfileTPT == DutProfile.EPP || _dutProfileTPT == DutProfile.Full_MPP_Profile)
                        {
                            list_of_coils_TPT.AddRange(V_1_3_BPP_Coils);
                            list_of_coils_TPT.AddRange(V_1_3_EPP_Coils);
                        }
                        break;
                    }
                case QIAppMode.Quavilor_V_1_1:
                    {
                        // The Quavilor modes add their two names for BPP, EPP or Full_MPP_Profile,
                        // but add nothing for MPP or UNKNOWN.
                        if (_dutProfileTPT == DutProfile.BPP || _dutProfileTPT == DutProfile.EPP || _dutProfileTPT == DutProfile.Full_MPP_Profile)
                            list_of_coils_TPT.AddRange(Quavilor_v_1_1_Coils);
                        break;
                    }
                case QIAppMode.Quavilor_V_2_0:
                    {
                        if (_dutProfileTPT == DutProfile.BPP || _dutProfileTPT == DutProfile.EPP || _dutProfileTPT == DutProfile.Full_MPP_Profile)
                            list_of_coils_TPT.AddRange(Quavilor_v_2_0_Coils);
                        break;
                    }
                case QIAppMode.BSUT_MPP:
                    {
                        break;
                    }
                case QIAppMode.MPP:
                    {
                        // MPP mode offers the MPP coil only when the profile is MPP.
                        if (_dutProfileTPT == DutProfile.MPP)
                            list_of_coils_TPT.AddRange(MPP_Coils);
                        break;
                    }
            }
            return list_of_coils_TPT;
        }
        /// <summary>
        /// Copies the source tree into target depth first: each subdirectory is created under
        /// target and filled before the files at the current level are copied. A missing source
        /// does nothing. CopyTo does not overwrite, so an existing file throws. The exception is
        /// logged and stops only the directory level where it happened, because each recursive call
        /// has its own catch and the parent carries on with its next entry.
        /// </summary>
        public static void CopyFilesRecursively(DirectoryInfo source, DirectoryInfo target)
        {
            try
            {
                if (Directory.Exists(source.FullName))
                {
                    foreach (var dir in source.GetDirectories())
                        CopyFilesRecursively(dir, target.CreateSubdirectory(dir.Name));
                    foreach (var file in source.GetFiles())
                        file.CopyTo(Path.Combine(target.FullName, file.Name));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
