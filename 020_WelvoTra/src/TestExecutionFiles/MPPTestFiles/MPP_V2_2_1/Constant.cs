/*
 * Groups compile-time numeric and string constants, one read-only symmetric integer range and two
 * enums whose members carry explicit integer codes; the class holds no state and has no methods.
 */
using AppFrameWork;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1
{
    public class Constant
    {
        public const double ModulationIndex = 3;
        public const double MagSNR = 13;
        public const double MagEyeAmplitude = 200;
        public const double MagEyeAmplitude_10_8 = 150;
        public const double HalfBitWidth = 0.5;
        public const double c_3W_Prect = 3;
        public const string rfoPositionInMatedqTC = "20.0";

        /// <summary>
        /// A value tuple cannot be declared const in C#, so this is static readonly instead; the
        /// bounds are equal in magnitude, so the range is symmetric around zero.
        /// </summary>
        public static readonly (int, int) dpLossRange = (-385, 385);
        /// <summary>
        /// Each member is assigned its value explicitly, so reordering members does not change
        /// them; values 1 and 8 are skipped, so casting those integers gives an unnamed enum value.
        /// </summary>
        public enum PRxGetRequestParameters
        {
            PTx_Extended_Identification = 0,
            PTx_InverterVoltage = 2,
            PTx_Power_Loss_Accounting_Parameters = 3,
            PTx_Extended_Capabilities = 4,
            PTx_Regulation_Control_Status = 5,
            PTx_Charge_Status = 6,
            PTx_Estimated_K = 7,
            PTx_Error_Status = 9,
            PTx_Power_Modes_Capabilities = 10,
            PTx_Power_Modes_Extended_Capabilities = 11,
            PTx_MatedQ_Results = 12,
            PTx_PLA_2_Parameters = 13,
            Reserved = 14,
            PTx_Gain_Measurement_Parameters = 15,
            PTx_Calibration_Capabilities = 16,
            PTx_dPLoss_Calibration_Parameters = 17,            
        }

        /// <summary>
        /// Values are sparse (0, 5 and 7, then 160 and up), so this enum cannot serve as an array
        /// index or be walked as a contiguous range.
        /// </summary>
        public enum PRxSpecificRequestParameters
        {
            End_negotiation = 0,
            Re_ping_delay = 5,
            Power_Control_Hold_off = 7,
            PLA_Format_selection = 160,
            Control_Error_Calculation_Method = 161,
            Version_select = 167,
            Control_Gain = 169,
            Frequency_Selection = 240,
            Extended_Power_Level_Selection = 243,
            Cloak_Ping_Delay_Low = 245,
            Power_Control_Profile = 246,
            Cloak_Ping_Delay_High = 247,
            Cloak_Detect_Ping_Interval = 248,
        }
    }
}
