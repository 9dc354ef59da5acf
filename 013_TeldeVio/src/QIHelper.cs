/*
 * Holds the application's shared settings as public static fields that callers read and overwrite
 * directly: app mode, spec version, DUT profile, coil selections, load, RP and FOD options, and
 * license info. Alongside them are static utilities for revision and app-mode names, bit reversal,
 * hex text, binary fractions, byte splitting, two's complement, engineering-notation formatting, a
 * busy-wait delay, reverse dictionary lookup, license checks, header mapping, coil lists and
 * directory copying. The coil methods read QIAppmode and _dutProfile, so those fields must be set
 * first. FormatTime builds on FormatNumber, which builds on ConvertToBaseUnits. Several methods
 * log exceptions through FWAppObj.FWHost and return a default instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AppFrameWork;
using HWSet;
using Newtonsoft.Json;
using System.Reflection;
using AppFrameWork.C3MoiConfigurations;

namespace TeldeVio
{
    public static class QIHelper
    {
        #region  Variables
        /// <summary>
        /// Read by the parameterless IsCoilToBeAdded to choose which coil lists to offer; the other
        /// overload takes the mode as an argument instead.
        /// </summary>
        public static QIAppMode QIAppmode = QIAppMode.V120;

        /// <summary>
        /// Sets how many mantissa digits FormatNumber writes after the point. FormatNumber derives
        /// its length check and cut positions from it (NO_DECIMAL_DIGITS + 5 = 13 for the default
        /// 8), so changing it moves those positions together.
        /// </summary>
        public static int NO_DECIMAL_DIGITS = 8; //As in USB Analyser
        public static QISpecVersion QI_Spec_Version = QISpecVersion.V_1_2;
        public static double _dCurrentLoad = 0.0;
        public static double _dCurrentresistiveload = 0.0;

        public static float MaxTemp = 0.0f;
        public static float _AMbTemp = 0.0f;
        public static float _Coiltemp = 0.0f;
        public static double SS_Value = 0.0;
        /// <summary>
        /// Read by both IsCoilToBeAdded overloads. While it stays NONE no profile branch matches,
        /// so the list overload returns only "All Coils" and the per-coil V124 and V13 checks
        /// return false.
        /// </summary>
        public static DutProfile _dutProfile = DutProfile.NONE;

        /// <summary> 
        /// Used for Gen-2  updateTechDevops1_2Test
        /// </summary>
        public static DutProfile FODtestCaseDecode = DutProfile.BPP;
        public static CoilType FODtestCoilSelect = CoilType.TPR_7;

        public static bool IsLoadHandleEnabled = false;
        public static bool IsFODTestEnabled = false;
        public static bool isFODWithNoLoadRamp = false;
        public static bool isMultiOffsetApiEnabled = false;
        public static List<int> MultiRPOffsetValues = new List<int> ();
        public static int SingleRPOffsetValues = 0;
        public static TestAction statusenum = TestAction.NONE;
        public static bool EnableCoiloptimumPositionbtn = false;
        public static bool EnabledCustomMode = false;
        /// <summary>
        /// MultipliedFactor_V and CoilOptimumPosition have no initializer, so they are null until a
        /// caller assigns a dictionary.
        /// </summary>
        public static Dictionary<ProbingChannels, double> MultipliedFactor_V;
        public static Dictionary<CoilType, double> CoilOptimumPosition;


        public static bool IsPTphaseRP_Mode0_Replaced = false;//ns_2DOT1


        public static int SignalStrengthvalue = 0;
        public static double SignalStrengthVoltage = 0.0;
        /// <summary>
        /// Captured once when the static class is initialized, not refreshed when read.
        /// </summary>
        public static DateTime timeforSSvalue = DateTime.Now;
        public static Queue<byte> SSvaluevalidation = new Queue<byte>();
        public static int LastpktCount = 0;


        /// <summary>
        /// Coil search feature
        /// </summary>
        public static CoilType SelectedcoilTypeinFW = CoilType.TPR_1A;
        public static CoilType PreviousSelectedcoilTypeinFW = CoilType.TPR_1A;
        public static CoilType CoiltypeOfflinepacketupdate = CoilType.TPR_1A; 
        public static CoilType connectedCoilType = CoilType.TPR_7;
        public static bool IsPingenabled = false;
        public static bool IgnoreAttachandDetach = false;
        public static bool EnableOnlySSvaluepacket = false;
        public static bool IgnoreEloadpackets = false;
        public static bool IsTestCaseModeExecuted = false;
        public static string LoadConfigJSON_FileName = "";


        public static bool CustomEnableRetryControl = true;

        public static bool EnableMaskingpackets = false;
        public static bool EnableLossTable = false;
        public static bool EnableMaxpowerProp = false;
        public static bool EnableGuaranteedpower = false;
        public static string CurrentTestID = "";
        public static string CurrentTestIDForOfflineLoading = "";
        /// <summary>
        /// Starts as a fresh GetDutCap, so every capability field reads as empty, zero or false
        /// until overwritten.
        /// </summary>
        public static GetDutCap objgetCap = new GetDutCap();

        public static bool IsGetCapsValUpdated = false;

        //Property variables UI changed values
        public static bool EnableMaxpowerProp_UI = false;
        public static bool EnableGuaranteedpower_UI = false;

        public static int MaxpowerProp_UI = 5;
        public static int Guaranteedpower_UI = 5;

        public static bool UserSetSRQGP = false;
        public static bool UserSetSRQMP = false;

        public static bool EnableAuthMsgLog = false;
        public static bool EnableUnitTestCaseData = false;

        public static CustomModeVersion CustomVer = CustomModeVersion.CustomV11;

        public static bool IsFOD_1_3Enabled = false;

        public static double PotentialPowerValue = 5.0;

        public static ModeFieldValues Custom_SelectedRpModeVal = ModeFieldValues.Mode_0;

        public static double CustomLightLoadValue = -1.0;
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
        public static bool Custom_load_PTphase = true;//ns_2DOT1
        public static bool test_Skipvalidation = false;


        public static int RP_Mode = 0;
        public static bool isRpSet = false;
        
        public static int FOD_Qf = 20;
        public static int FOD_Rf = 90;

        public static bool isUserSetFodQf = false;
        public static bool isUserSetFodRf = false;

        public static bool RP_Adjustment_Enabled = false;

        /// <summary>
        /// Load ramp defaults: StepLoad 10, StepTime 1000, MaximumLoad 1000, MinimumLoad 50 and
        /// TestDuration 600; no units are attached to them here.
        /// </summary>
        public static double StepLoad = 10.0;
        public static double StepTime = 1000.0;
        public static double MaximumLoad = 1000.0;
        public static double MinimumLoad = 50.0;
        public static double TestDuration = 600.0;
        public static bool IsCustomModeThermoMuxEnabled = false;

        public static bool RP_Customtiming = false;
        public static bool RP_Defaulttiming_Config = true;


        public static int rp2Count = 0;
        public static bool IsCalibrationPhaseCompleted = false;
        public static bool DisCalibphaseinExermodeboolena = false;

        public static Phase_Type BSUTCurrentPhase = Phase_Type.Unknown;
        public static bool IsRenegotiationPhaseCompleted = true;

        public static ADCDataControl ADCData = ADCDataControl.None;
        public static bool TriggerMsg = false;
        public static MsgType TriggerMsgType = MsgType.NONE;

        public static bool IsSlotMaskUpdated = false;
        public static int iSlotMaskVal = 0;
        public static bool IsFullLoadResistanceApplied = false;
        public static bool isNegotiateGpBasedOnPp = false;

        /// <summary>
        /// Its initial text equals the first entry that the parameterless IsCoilToBeAdded always
        /// puts in its list.
        /// </summary>
        public static string CoilFilter = "All Coils";
        public static QIConfiguration qIConfiguration = new QIConfiguration();
        public static  List<string> supportedProps = new List<string>();
        public static List<string> supportedSRQProps = new List<string>();
        public static List<string> supportedADCProps = new List<string>();

        public static bool resetConfigureRefQ_Factor = false;
        public static bool resetConfigureResonanse_Freq = false;

        public static bool EnabledResistiveLoad = false;

        public static bool EnableOverVoltage = false;
        
        //Enable/Disable Commands
        public static int PreviousValueUIUnderVotlage = 1000;
        public static int PreviousValueUIPingThVotlage = 1200;
        public static bool PPDE_Switch_VoltRange_to10V = false;
        public static bool PPDE_Switch_VoltRange_to20V = false;
        public static bool ssCheckForTestcases = true;
        public static string additionalInfoRpp = "";

        //user section py5
        public static bool disableCalibrationPhaseTimeout = false;
        //user section py5


        //v_1_1
        public static readonly List<string> Quavilor_v_1_1_Coils = new List<string>()
        {
            "TPR_PP1A (TPR_MP1A)",
            "TPR_THERMAL_PP (TPR_THERMAL_5W)"
        };

        //v_2_0
        public static readonly List<string> Quavilor_v_2_0_Coils = new List<string>()
        {
            "TPR_PP1A (TPR_MP1A)",
            "TPR_THERMAL_PP (TPR_THERMAL_5W)"
        };
        /// <summary>
        ///  targetcoilfilter
        /// </summary>
        public static readonly List<string> V_1_3_BPP_Coils = new List<string>()
        {
            "TPR_1A",
            "TPR_1B",
            "TPR_1C",
            "TPR_1D",
            "TPR_1E",
            "TPR_3",
            "TPR_4",
            "TPR_5",
            "TPR_6",
            "TPR_THERMAL_5W"
        };

        /// <summary>
        /// The per-coil IsCoilToBeAdded compares these entries by exact, case-sensitive string
        /// equality with a CoilType's Description text, so spelling and case must match that text.
        /// </summary>
        public static readonly List<string> V_1_3_EPP_Coils = new List<string>()
        {
           "TPR_7",
            "TPR_1F",
            "TPR_MP1A",
            "TPR_MP1B",
            "TPR_MP1C",
            "TPR_MP3",
            "TPR_MP4",
            "TPR_THERMAL_15W"
        };

        /// <summary>
        /// Same entries as V_1_3_BPP_Coils except that TPR_4 is absent.
        /// </summary>
        public static readonly List<string> V_1_2_4_BPP_Coils = new List<string>()
        {
            "TPR_1A",
            "TPR_1B",
            "TPR_1C",
            "TPR_1D",
            "TPR_1E",
            "TPR_3",
            "TPR_5",
            "TPR_6",
            "TPR_THERMAL_5W"
        };

        /// <summary>
        /// Same entries as V_1_3_EPP_Coils except that TPR_MP4 is absent.
        /// </summary>
        public static readonly List<string> V_1_2_4_EPP_Coils = new List<string>()
        {
            "TPR_7",
            "TPR_1F",
            "TPR_MP1A",
            "TPR_MP1B",
            "TPR_MP1C",
            "TPR_MP3",
            "TPR_THERMAL_15W"
        };

        /// <summary>
        /// Holds 21 message types: Reserved_1 to Reserved_15 and Reserved_1A to Reserved_1F.
        /// </summary>
        public static readonly List<MsgType> allReservedMessageList = new List<MsgType>()
        {
            MsgType.Reserved_1,
            MsgType.Reserved_2,
            MsgType.Reserved_3,
            MsgType.Reserved_4,
            MsgType.Reserved_5,
            MsgType.Reserved_6,
            MsgType.Reserved_7,
            MsgType.Reserved_8,
            MsgType.Reserved_9,
            MsgType.Reserved_10,
            MsgType.Reserved_11,
            MsgType.Reserved_12,
            MsgType.Reserved_13,
            MsgType.Reserved_14,
            MsgType.Reserved_15,
            MsgType.Reserved_1A,
            MsgType.Reserved_1B,
            MsgType.Reserved_1C,
            MsgType.Reserved_1D,
            MsgType.Reserved_1E,
            MsgType.Reserved_1F
        };
        public static int getCertOffset=0;

        public static bool isFastFskEnabled = false;
        #endregion

        #region 1_3 Specification

        /// <summary>
        /// Its C3LicenseList dictionary is what IsLicenseValid consults.
        /// </summary>
        public static C3LicenseInfo LicenseInfo = new C3LicenseInfo();
        #endregion

        #region Spec Version

        /// <summary>
        /// Maps 0, 1 and 2 to "Revision 1.0", "Revision 2.0" and "Revision 3.0"; any other value,
        /// negatives included, gives "Reserved".
        /// </summary>
        public static string GetSpecRevision(int Value)
        {
            string revision = string.Empty;
            try
            {
                if (Value == 0)
                    revision = "Revision 1.0";
                else if (Value == 1)
                    revision = "Revision 2.0";
                else if (Value == 2)
                    revision = "Revision 3.0";
                else
                    revision = "Reserved";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BrivatraUsbPDControllerLib : UsbPDHelper -> GetSpecRevision()" + ex);
            }

            return revision;
        }

        #endregion


        #region App Modes

        /// <summary>
        /// Modes without their own case fall back to their enum name, so QIAppMode.V120 gives
        /// "V120". V13 and ExtendedQI13 both give "V13", so the short name does not tell those two
        /// apart.
        /// </summary>
        public static string getShotNameForAppMode(QIAppMode qIApp)
        {
            string appModeName = "";
            switch (qIApp)
            {
                case QIAppMode.V124:
                    appModeName = "V124";
                    break;

                case QIAppMode.V13:
                    appModeName = "V13";
                    break;

                case QIAppMode.ExtendedQI13:
                    appModeName = "V13";
                    break;

                case QIAppMode.FOD_Quavilor:
                    appModeName = "FWC1";
                    break;

                case QIAppMode.Privevel:
                    appModeName = "FWC2";
                    break;
                default:
                    appModeName = qIApp.ToString();
                    break;
            }
            return appModeName;
        }

        #endregion

        #region Reverse Number

        /// <summary>
        /// Mirrors the lowest iNoOfBits bits: bit i of the input lands at bit (iNoOfBits - 1 - i),
        /// and input bits at or above iNoOfBits are dropped. Example with 4 bits and input 0b0011:
        /// bit 0 goes to bit 3 (8) and bit 1 to bit 2 (4), giving 12 (0b1100). A count of zero or
        /// less returns 0. Counts above 32 wrap, because C# masks uint shift counts to five bits.
        /// </summary>
        public static uint ReverseNumber(uint iInput, int iNoOfBits)
        {
            uint iOutput = 0;
            try
            {
                int iRevIndex = (iNoOfBits - 1);
                for (int iIndex = 0; iIndex < iNoOfBits; iIndex++)
                {
                    uint iTemp = ((iInput >> iIndex) & 0x1);
                    iOutput = iOutput | (iTemp << iRevIndex);
                    iRevIndex--;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "ModuleHelper : ReverseNumber() : ", ex);
            }
            return iOutput;
        }

        #endregion

        #region GetHexString
        /// <summary>
        /// Returns the value as uppercase hex with a "0x" prefix, padded with leading zeros to a
        /// width chosen below.
        /// </summary>
        public static string GetHexString(uint uiNum, int iBitCnt)
        {
            string sData = "";
            try
            {
                // A negative bit count means the width comes from the value itself: the smallest
                // of 2, 4, 6 or 8 digits that holds it. For example, 0x123 gives "0x0123" and
                // 0x12345 gives "0x012345".
                if (iBitCnt < 0)
                {
                    int odd = 2;   //set the odd default size 2
                    if (uiNum <= 0xFF) odd = 2; //if value is less than 8 bit then set the odd to 2 bytes how we need to show the value.
                    else if (uiNum <= 0xFFFF) odd = 4;
                    else if (uiNum <= 0xFFFFFF) odd = 6;
                    else if (uiNum <= 0xFFFFFFFF) odd = 8;
                    else odd = 10;
                    // ToString("X") writes hex without any prefix, so "0x" is added after padding
                    // and is not counted in the width.
                    sData = uiNum.ToString("X").PadLeft(odd, '0');
                    sData = "0x" + sData;
                }
                else
                {
                    // Otherwise the width is the bit count rounded up to whole hex digits: 10 bits
                    // gives 10 / 4 = 2, plus one for the remainder, so 5 becomes "0x005". PadLeft
                    // never truncates, so a wider value keeps all its digits. A count of 0 adds no
                    // padding.
                    int iSize = iBitCnt / 4;
                    if (iBitCnt % 4 > 0)
                        iSize++;

                    sData = uiNum.ToString("X").PadLeft(iSize, '0');
                    sData = "0x" + sData;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BrivatraUsbPDControllerLib : UsbPDHelper -> GetHexString() -> ", ex);
            }

            return sData;
        }
        #endregion

        #region MyRegion
        /// <summary>
        /// Always logs at Error level, whatever the message says.
        /// </summary>
        public static void WriteDebugLog(string str, Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, str, ex);
        }
        #endregion

        #region Binary fraction
        /// <summary>
        /// Reads eight bits of idata as a binary fraction whose top bit is bit number offset. That
        /// bit is worth 1/2, the next lower bit 1/4, and so on down to bit offset - 7 at 1/256.
        /// Example: idata 0x0A (bits 3 and 1) with offset 3 gives 0.5 + 0.125 = 0.625; with offset
        /// 7, 0xC0 gives 0.5 + 0.25 = 0.75.
        /// </summary>
        public static double getBianryfraction(byte idata, int offset)
        {
            double doubleValue = 0.0;
            int right_shift = offset;
            for (int i = 0; i < 8; i++)
            {
                // Once right_shift drops below zero, C# masks the shift count to its low five bits
                // (-1 becomes 31). That shifts the byte out entirely, so positions below bit 0 add
                // nothing.
                byte rawValue = (byte)((idata >> right_shift) & 1);
                doubleValue += rawValue / Math.Pow(2, (offset + 1) - right_shift);
                right_shift--;
            }
            return doubleValue;
        }

        /// <summary>
        /// Splits each 32-bit value into four bytes, least significant first, appended in list
        /// order: 0x12345678 becomes 0x78, 0x56, 0x34, 0x12. An empty list gives an empty result.
        /// Any exception, such as a null list, is swallowed, and the bytes gathered so far are
        /// returned.
        /// </summary>
        public static List<byte> ConvertUNITtoBYTE(List<UInt32> dataobjs)
        {
            List<byte> listByte = new List<byte>();
            try
            {
                for (int i = 0; i < dataobjs.Count; i++)
                {
                    listByte.Add((byte)(dataobjs[i] & 0xFF));
                    listByte.Add((byte)((dataobjs[i] >> 8) & 0xFF));
                    listByte.Add((byte)((dataobjs[i] >> 16) & 0xFF));
                    listByte.Add((byte)((dataobjs[i] >> 24) & 0xFF));
                }
            }
            catch (Exception) { }
            return listByte;
        }


        /// <summary>
        /// Computes ~inum + 1, which equals -inum: 5 becomes -5 and -5 becomes 5. In the default
        /// unchecked context int.MinValue comes back unchanged, because the increment wraps.
        /// </summary>
        public static int TwosCompliement(int inum)
        {
            int result = 0;

            result = ~inum;
            result++;

            return result;
        }

        /// <summary>
        /// Interprets a byte as an 8-bit two's complement value in the range -128 to 127. When the
        /// sign bit is set, rawValue - 1 is inverted and cut back to a byte to get the magnitude,
        /// which is then negated. Example: 0xFF gives 0xFE, whose inverted low byte is 0x01, so -1;
        /// 0x80 gives 0x7F, inverted 0x80 = 128, so -128.
        /// </summary>
        public static int ConvertTwosComplementByteToInteger(byte rawValue)
        {
            //If no sign bit, return the value as is
            if ((rawValue & 0x80) == 0)
            {
                return rawValue;
            }

            //If sign bit present, determine value
            return ((byte)(~(rawValue - 1)) * -1);
        }

        #endregion

        #region Format Time
        /// <summary>
        /// Formats the magnitude with FormatNumber, then restores a leading "-" for negative input
        /// and appends "S". Example: 1.5 in mSec is 0.0015; FormatNumber gives "1.50000000 m" and
        /// the result is "1.50000000 mS". If FormatNumber returns an empty string, the result is
        /// just "S" or "-S".
        /// </summary>
        public static string FormatTime(double value, Units inUnits)
        {
            bool isNegative = false;

            if (value < 0.0)
            {
                isNegative = true;
                value = value * -1.0;
            }

            String sFormattedString = FormatNumber(value, inUnits);

            if (isNegative)
            {
                sFormattedString = "-" + sFormattedString + "S";
            }
            else
            {
                sFormattedString = sFormattedString + "S";
            }
            return sFormattedString;
        }

        #endregion

        #region Format Number
        /// <summary>
        /// Writes the value in engineering style. The mantissa is rescaled so the remaining
        /// exponent is a multiple of three, and that exponent is replaced by a prefix letter: none,
        /// K, M or G upward, and m, µ, n, p or f downward. Negative values recurse on the magnitude
        /// and get a "-" in front.
        /// </summary>
        public static string FormatNumber(double value, Units inUnits)
        {
            string sFormatResult = "";
            if (value < 0)
                return "-" + FormatNumber(-value, inUnits);
            try
            {
                double tempValue = value;
                // Hz and Percentage values are formatted as given; every other unit is first
                // scaled by ConvertToBaseUnits.
                if (inUnits != Units.Hz && inUnits != Units.Percentage)
                {
                    tempValue = ConvertToBaseUnits(value, inUnits);
                }

                String sDecimalDigits = ""; //digits after "." as in the example "0.00000"
                sDecimalDigits = sDecimalDigits.PadRight(NO_DECIMAL_DIGITS, '0');

                // The "0." pattern keeps a leading digit, so a zero value formats as
                // "0.00000000E+0" and passes the length check below.
                sFormatResult = tempValue.ToString("0." + sDecimalDigits + "E+0");
                // With 8 decimal digits the scientific string looks like "1.50000000E-3". The
                // mantissa fills the first 10 characters, 'E' sits at index 10 (iSizeindicator -
                // 3), the sign at 11 and the exponent digits from 12. Anything shorter than 13
                // characters, such as "NaN", does not fit this layout, so it is logged and ""
                // returned.
                int iSizeindicator = NO_DECIMAL_DIGITS + 5;
                if (sFormatResult.Length < iSizeindicator)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Invalid value passed : " + value.ToString() + ", Modified : " + sFormatResult);
                    return "";
                }

                int power = 0;
                // Takes every exponent digit, so a two-digit exponent such as "E-12" parses as 12.
                if (!int.TryParse(sFormatResult.Substring(iSizeindicator - 1), out power))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Invalid exponential power : " + sFormatResult);
                    return "";
                }

                // Each case removes the point and reinserts it, which keeps the StringBuilder the
                // same length as the original string. Cutting from iSizeindicator - 3 to the
                // original length therefore removes exactly the 'E', the sign and the exponent
                // digits.
                StringBuilder sb = new StringBuilder(sFormatResult);
                // Positive exponent. Exponents 0, 3, 6 and 9 keep the mantissa; one more moves the
                // point right by one digit, two more by two. The group sets the suffix: none, K, M
                // or G. Example: 25000 is "2.50000000E+4", which becomes "25.0000000 K".
                if (sFormatResult[iSizeindicator - 2] == '+')
                {
                    // Exponents above 11 match no case, so the raw scientific string, such as
                    // "1.00000000E+12", is returned unchanged.
                    switch (power)
                    {
                        case 0:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 1:
                            {
                                // Removing the point and reinserting it one place later shifts one
                                // digit in front of it: "2.50000000E+1" becomes "25.0000000E+1",
                                // then "25.0000000".
                                sb.Remove(1, 1);
                                sb.Insert(2, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 2:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(3, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sFormatResult = sb.ToString();
                            }
                            break;

                        // Exponent 3 keeps the mantissa and only swaps the exponent for " K": 2500
                        // gives "2.50000000 K".
                        case 3:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" K");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 4:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(2, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" K");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 5:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(3, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" K");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 6:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" M");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 7:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(2, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" M");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 8:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(3, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" M");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 9:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" G");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 10:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(2, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" G");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 11:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(3, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" G");
                                sFormatResult = sb.ToString();
                            }
                            break;
                    }
                }
                else
                {
                    // Negative exponent. The point moves right two digits for -1, -4, -7, -10 and
                    // -13, and one digit for -2, -5, -8, -11 and -14; -3, -6, -9, -12 and -15 keep
                    // it. The suffix is m, µ, n, p or f by group. Example: 0.25 is
                    // "2.50000000E-1", which becomes "250.000000 m". Exponents below -15 match no
                    // case, so the scientific string is returned unchanged.
                    switch (power)
                    {
                        case 0:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 1:
                            {
                                sb.Remove(1, 1);
                                // Reinserting the point at index 3 moves it two digits:
                                // "2.50000000E-1" becomes "250.000000E-1" before the exponent is
                                // cut.
                                sb.Insert(3, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" m");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 2:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(2, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" m");
                                sFormatResult = sb.ToString();
                            }
                            break;

                        case 3:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" m");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 4:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(3, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" µ");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 5:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(2, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" µ");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 6:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" µ");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 7:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(3, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" n");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 8:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(2, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" n");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 9:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" n");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 10:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(3, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" p");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 11:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(2, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" p");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 12:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" p");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 13:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(3, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" f");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 14:
                            {
                                sb.Remove(1, 1);
                                sb.Insert(2, '.');
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" f");
                                sFormatResult = sb.ToString();
                            }
                            break;
                        case 15:
                            {
                                sb.Remove(iSizeindicator - 3, sFormatResult.Length - (iSizeindicator - 3));
                                sb.Append(" f");
                                sFormatResult = sb.ToString();
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "ModuleHelper : FormatNumber() : ", ex);
            }
            return sFormatResult;
        }

        /// <summary>
        /// Scales frequencies to hertz and times to seconds by their SI factor, so 1.5 mSec gives
        /// 0.0015. Any unit without a case, Percentage among them, comes back unchanged.
        /// </summary>
        public static double ConvertToBaseUnits(double value, Units inUnits)
        {
            double dResult = 0;

            switch (inUnits)
            {
                case Units.GHz:
                    dResult = value * 1e9;
                    break;
                case Units.MHz:
                    dResult = value * 1e6;
                    break;
                case Units.KHz:
                    dResult = value * 1e3;
                    break;
                case Units.Hz:
                    dResult = value * 1.0;
                    break;
                case Units.mSec:
                    dResult = value * 1e-3;
                    break;
                case Units.uSec:
                    dResult = value * 1e-6;
                    break;
                case Units.nSec:
                    dResult = value * 1e-9;
                    break;
                case Units.pSec:
                    dResult = value * 1e-12;
                    break;
                case Units.fSec:
                    dResult = value * 1e-15;
                    break;
                default:
                    dResult = value;
                    break;
            }

            return dResult;
        }

        #endregion

        #region Custom Timer Delay
        /// <summary>
        /// Busy-waits: the loop keeps the calling thread spinning until DateTime.Now passes the end
        /// time, so a UI thread cannot process messages during the delay. A zero or negative delay
        /// returns after a single check. Because it reads the wall clock, changing the system time
        /// during the wait shortens or lengthens it.
        /// </summary>
        public static void TimerDelay(int DelayInMilliSec)
        {
            //Suspend the call for the given time.
            DateTime currtime = DateTime.Now;
            DateTime Endtime = currtime.AddMilliseconds(DelayInMilliSec);
            do
            {
            } while (DateTime.Now <= Endtime);
        }

        /// <summary>
        /// Extension method that scans the dictionary linearly in enumeration order and returns the
        /// key of the first entry whose value equals val by the default comparer. When nothing
        /// matches it returns default(T), such as 0 for int keys or null for reference keys. That
        /// result cannot be told apart from a real key with the same value.
        /// </summary>
        public static T KeyByValue<T, W>(this Dictionary<T, W> dict, W val)
        {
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
        #endregion

        #region License
        /// <summary>
        /// A license missing from LicenseInfo.C3LicenseList is invalid. A present one is valid
        /// unless its type is Not_Activated or Invalid, so every other LicenseType counts as valid.
        /// </summary>
        public static bool IsLicenseValid(C3_hardwareLicense c3license)
        {
            bool valid = false;
            if (LicenseInfo.C3LicenseList.ContainsKey(c3license))
            {
                LicenseType lic = LicenseInfo.C3LicenseList[c3license];
                if(lic != LicenseType.Not_Activated && lic != LicenseType.Invalid)
                    valid = true;
            }
            return valid;
        }
        #endregion

        /// <summary>
        /// Casts the header byte straight to MsgType, then replaces six header values with their
        /// Auxiliary_Data_Transport members: 0xA6/0xA7, 0xE6/0xE7 and 0xFC/0xFD as even/odd pairs.
        /// All other bytes keep the plain cast, which C# performs without checking that the value
        /// names a defined member.
        /// </summary>
        public static MsgType updateTechDevopsMsgTypes(byte header)
        {
            MsgType res = (MsgType)header;
            if (header == 0xA6) res = MsgType.Auxiliary_Data_Transport_12_Even;//166; 
            else if (header == 0xA7) res = MsgType.Auxiliary_Data_Transport_12_Odd;   //167; 
            else if (header == 0xE6) res = MsgType.Auxiliary_Data_Transport_21_Even;//230;
            else if (header == 0xE7) res = MsgType.Auxiliary_Data_Transport_21_Odd;//231;
            else if (header == 0xFC) res = MsgType.Auxiliary_Data_Transport_27_Even;//252;
            else if (header == 0xFD) res = MsgType.Auxiliary_Data_Transport_27_Odd;//253;
            return res;
        }
        /// <summary>
        /// Tells whether one coil belongs to the given mode by comparing its Description text with
        /// the string lists. The V124 and V13/ExtendedQI13 checks also read the global _dutProfile;
        /// the FOD_Quavilor and Privevel checks do not. For EPP or EPP5 only the EPP list is
        /// searched, so a coil such as TPR_1A returns false there, although the list overload
        /// offers it. V120 and unlisted modes always return false.
        /// </summary>
        public static bool IsCoilToBeAdded(CoilType selectedCoil, QIAppMode appmode)
        {
            var foundcoil = false;
            string coilDescription = AppFrameWork.EnumHelper.GetEnumDescription(selectedCoil);

            if (appmode == QIAppMode.FOD_Quavilor && Quavilor_v_1_1_Coils.Contains(coilDescription))
            {
                foundcoil = true;
            }
            else if (appmode == QIAppMode.Privevel && Quavilor_v_2_0_Coils.Contains(coilDescription))
            {
                foundcoil = true;
            }
            else if (appmode == QIAppMode.V124 && _dutProfile == DutProfile.BPP && V_1_2_4_BPP_Coils.Contains(coilDescription))
            {
                foundcoil = true;
            }
            else if (appmode == QIAppMode.V124 && (_dutProfile == DutProfile.EPP || _dutProfile == DutProfile.EPP5) && V_1_2_4_EPP_Coils.Contains(coilDescription))
            {
                foundcoil = true;
            }
            else if ((appmode == QIAppMode.V13 || appmode == QIAppMode.ExtendedQI13) && _dutProfile == DutProfile.BPP && V_1_3_BPP_Coils.Contains(coilDescription))
            {
                foundcoil = true;
            }else if ((appmode == QIAppMode.V13 || appmode == QIAppMode.ExtendedQI13) && (_dutProfile == DutProfile.EPP || _dutProfile == DutProfile.EPP5) && V_1_3_EPP_Coils.Contains(coilDescription))
            {
                foundcoil = true;
            }
            return foundcoil;
        }

        /// <summary>
        /// Builds a new coil filter list for the current QIAppmode and _dutProfile, always starting
        /// with "All Coils". For EPP or EPP5 the BPP list is appended before the EPP list. V120
        /// adds the 1.2.4 BPP coils only for a BPP profile, and the two FOD modes add their list
        /// for BPP, EPP or EPP5. Any other combination, including profile NONE, yields just "All
        /// Coils".
        /// </summary>
        public static List<string> IsCoilToBeAdded()
        {
            var targetcoilfilterList = new List<string> { "All Coils" };

            switch (QIAppmode)
            {
                case QIAppMode.V120:

                    if (_dutProfile == DutProfile.BPP)
                        targetcoilfilterList.AddRange(V_1_2_4_BPP_Coils);
                    break;


                case QIAppMode.V124:

                    if (_dutProfile == DutProfile.BPP)
                        targetcoilfilterList.AddRange(V_1_2_4_BPP_Coils);

                    if (_dutProfile == DutProfile.EPP || _dutProfile == DutProfile.EPP5)
                    {
                        targetcoilfilterList.AddRange(V_1_2_4_BPP_Coils);
                        targetcoilfilterList.AddRange(V_1_2_4_EPP_Coils);
                    }
                    break;

                case QIAppMode.V13:

                    if (_dutProfile == DutProfile.BPP)
                        targetcoilfilterList.AddRange(V_1_3_BPP_Coils);

                    if (_dutProfile == DutProfile.EPP || _dutProfile== DutProfile.EPP5)
                    {
                        targetcoilfilterList.AddRange(V_1_3_BPP_Coils);
                        targetcoilfilterList.AddRange(V_1_3_EPP_Coils);
                    }
                    break;

                case QIAppMode.ExtendedQI13:
                    if (_dutProfile == DutProfile.BPP)
                        targetcoilfilterList.AddRange(V_1_3_BPP_Coils);

                    if (_dutProfile == DutProfile.EPP || _dutProfile == DutProfile.EPP5)
                    {
                        targetcoilfilterList.AddRange(V_1_3_BPP_Coils);
                        targetcoilfilterList.AddRange(V_1_3_EPP_Coils);
                    }
                    break;

                // Quavilor_v_1_1_Coils and Quavilor_v_2_0_Coils hold the same two entries, so this
                // case and the Privevel case produce the same list.
                case QIAppMode.FOD_Quavilor:
                    if (_dutProfile == DutProfile.BPP || _dutProfile == DutProfile.EPP || _dutProfile == DutProfile.EPP5)
                        targetcoilfilterList.AddRange(Quavilor_v_1_1_Coils);
                    break;

                case QIAppMode.Privevel:
                    if (_dutProfile == DutProfile.BPP || _dutProfile == DutProfile.EPP || _dutProfile == DutProfile.EPP5)
                        targetcoilfilterList.AddRange(Quavilor_v_2_0_Coils);
                    break;

                default:
                    break;
            }
                        
            return targetcoilfilterList;
        }


        /// <summary>
        /// Copies a directory tree depth-first. For each subdirectory a same-named folder is
        /// created under target and filled by a recursive call, then the files of source are
        /// copied. A missing source does nothing. FileInfo.CopyTo does not overwrite, so an
        /// existing target file raises an IOException. It is logged and ends only that directory's
        /// remaining copies, because each recursive call catches its own errors and its caller's
        /// loop carries on.
        /// </summary>
        public static void CopyFilesRecursively(DirectoryInfo source, DirectoryInfo target)
        {
            try
            {
                if (Directory.Exists(source.FullName))
                {
                    foreach (DirectoryInfo dir in source.GetDirectories())
                        CopyFilesRecursively(dir, target.CreateSubdirectory(dir.Name));
                    foreach (FileInfo file in source.GetFiles())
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
