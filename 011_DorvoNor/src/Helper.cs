/*
 * Holds two unrelated helpers with no shared state and no required call order. One turns a message
 * type into a one-bit flag that can be combined into a mask. The other builds a compact timestamp
 * string from the local clock.
 */
using AppFrameWork;
using System;

namespace DorvoNor
{
    /// <summary>
    /// Has no fields and an empty constructor, so an instance only gives access to the flag
    /// mapping; the timestamp helper is static.
    /// </summary>
    public class Helper
    {
        public Helper(){ }

        /// <summary>
        /// Maps each message type to its own single-bit flag (1, 2, 4, ... 2^33) so flags can be
        /// OR-ed into one mask; a type not listed returns 0.
        /// </summary>
        public long GetPicoScopepacketindex(MsgType msgType)
        {
            // Two pairs of types share a flag, so a mask cannot tell them apart: TestLogData and
            // NTCTestLogData both give 8, and WriteStep1Attachcnt and SocInitiateMeasureWriteStep1
            // both give 32768.
            long packetindex = 0;
            // The return type is long because the last flags, 4294967296 (bit 32) and 8589934592
            // (bit 33), do not fit in an int.
            if (msgType == MsgType.TestExecutionRequest)
                packetindex = 1;
            else if (msgType == MsgType.SystemActionRequest)
                packetindex = 2;
            else if (msgType == MsgType.VoutCharactList)
                packetindex = 4;
            else if (msgType == MsgType.TestLogData || msgType == MsgType.NTCTestLogData)
                packetindex = 8;
            else if (msgType == MsgType.ControllerAssert)
                packetindex = 16;
            else if (msgType == MsgType.ErrorMessage)
                packetindex = 32;
            else if (msgType == MsgType.WarningMessage)
                packetindex = 64;
            else if (msgType == MsgType.CaptureTestStateData)
                packetindex = 128;
            else if (msgType == MsgType.EepromReadWriteResponse)
                packetindex = 256;
            else if (msgType == MsgType.TestStartRequest)
                packetindex = 512;
            else if (msgType == MsgType.TestStopRequest)
                packetindex = 1024;
            else if (msgType == MsgType.StartPointBLETC)
                packetindex = 2048;
            else if (msgType == MsgType.StopPointBLETC)
                packetindex = 4096;
            else if (msgType == MsgType.TXCapturePerStep)
                packetindex = 8192;
            else if (msgType == MsgType.TXCapturePerStepNTC)
                packetindex = 16384;
            else if (msgType == MsgType.WriteStep1Attachcnt || msgType == MsgType.SocInitiateMeasureWriteStep1)
                packetindex = 32768;
            else if (msgType == MsgType.CapturePerTestId)
                packetindex = 65536;
            else if (msgType == MsgType.PassivePingTestSummary)
                packetindex = 131072;
            else if (msgType == MsgType.Image1Step)
                packetindex = 262144;
            else if (msgType == MsgType.SaveChannelLog)
                packetindex = 524288;
            else if (msgType == MsgType.NegativeRecoveryStart)
                packetindex = 1048576;
            else if (msgType == MsgType.ResetCurrentTestEvaluation)
                packetindex = 2097152;
            else if (msgType == MsgType.ZeroCrossingPeakChecking)
                packetindex = 4194304;
            else if (msgType == MsgType.StartActiveTestStep)
                packetindex = 8388608;
            else if (msgType == MsgType.PostConditionsNTC)
                packetindex = 16777216;
            else if (msgType == MsgType.MsgFromMPP)
                packetindex = 33554432;
            else if (msgType == MsgType.GUIButton4EoC)
                packetindex = 67108864;
            else if (msgType == MsgType.GUIButton4Iloop)
                packetindex = 134217728;
            else if (msgType == MsgType.GUIButton4Lpp)
                packetindex = 268435456;
            else if (msgType == MsgType.GUIButton4Li)
                packetindex = 536870912;
            else if (msgType == MsgType.CE_Error_Handling)
                packetindex = 1073741824;
            else if (msgType == MsgType.WriteRTXCorrectedImage)
                packetindex = 2147483648;
            else if (msgType == MsgType.RefreshDRP)
                packetindex = 4294967296;
            else if (msgType == MsgType.ResetRp)
                packetindex = 8589934592;
            // Example: ErrorMessage gives 32 and WarningMessage gives 64, so OR-ing both gives 96.
            // ANDing 96 with 32 is then nonzero, while ANDing it with 128 (CaptureTestStateData)
            // is zero.
            return packetindex;
        }

        /// <summary>
        /// Builds day_hour_minute_second_millisecond with no zero padding and no month or year. For
        /// example, day 5 at 09:07:03.045 gives "5_9_7_3_45", so the text neither sorts in time
        /// order nor has a fixed width.
        /// </summary>
        public static string GetTime_CPU()
        {
            string time = "";
            try
            {
                // Each part reads DateTime.Now again, so the five values come from separate clock
                // reads rather than one snapshot.
                time += DateTime.Now.Day.ToString();
                time += "_" + DateTime.Now.Hour;
                time += "_" + DateTime.Now.Minute;
                time += "_" + DateTime.Now.Second;
                time += "_" + DateTime.Now.Millisecond;

            }
            catch (Exception _Ex)
            {
                // On an exception, the error is logged at the Inf level and the method still
                // returns whatever text was built before the failure, which may be empty.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Inf, "HelperC2Lib : GetTime_CPU() - " + _Ex.ToString());
            }

            return time;
        }
    }
}
