/*
 * Collects file extensions, folder names, user messages and numeric defaults shared across the
 * application. The const members are compiled into their callers. The static double and string
 * fields (the timestamp multipliers, SignalHistPath and StSpOffsetEyeData_ms) can be changed at
 * run time, and every reader sees the change.
 */
using System;
using System.Data.OleDb;
namespace AppFrameWork
{
    public class Constants
    {
        public const string EyeInfoExtension = ".BrivatraEyeInfo";
        public const string BrivatraTraceExtension = ".grltrace";
        public const string PacketLogFolderName = "PacketLog";
        public const string PacketLogExerciserFolderName = "PacketLog_Exerciser";

        public const string UnSupportedProjDescription = "The uploaded project is not supported by this software version. Please upload data generated with the latest version. You may continue in view-only mode, but test cases cannot be executed. Click 'OK' to proceed.";
        public const string UnsupportedProjectFor201CertDescription = "The uploaded project is not supported by this software version. Please upload data generated with the latest version. Click 'OK' to proceed.";

        /// <summary>
        /// The two multipliers are reciprocals: a tick count times 1e-8 gives seconds and seconds
        /// times 1e+8 gives ticks, so 250,000,000 ticks is 2.5 s.
        /// </summary>
        public static double TimeStampMultiplier_Sec = 1e-8;
        public static double TimeStampMultiplier_Tick = 1e+8;

        public static string SignalHistPath = "";
        public static double StSpOffsetEyeData_ms = 3;

        public const Int32 FRAMRev_TPTMatedQ = 10;

        public const double DefaultTPT_MatedQ_A0 = 2.659453691;

        public const Double DefaultTPT_MatedQ_A1 = -1.64685279;

        public const Double DefaultTPT_MatedQ_DTX = 0.0349165;

        public const Double DefaultTPT_MatedQ_FFact = 187.7675;

        public const Double DefaultTPT_MatedQ_QFact = 25.05891;

        public const Double DefaultTPT_MatedQ_OpenAir = 32.825;

        /// <summary>
        /// A count of one, and the 10 s and 300 s limits for the first and the last valid response.
        /// </summary>
        public const int DataOne = 1;
        public const int RESPONSE_DELAY_10S = 10;
        public const int RESPONSE_DELAY_300S = 300;
    }

}
