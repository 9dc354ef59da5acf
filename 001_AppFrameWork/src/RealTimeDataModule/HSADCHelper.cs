using System;
using System.Collections.Generic;

namespace AppFrameWork.RealTimeDataModule
{
    /// <summary>
    /// Helper for HSADC Mode
    /// </summary>
    public class HSADCHelper
    {   
        /// <summary>
        /// Constructor for HSADC Helper Mode.
        /// </summary>
        public HSADCHelper()
        {
            // Counters start at zero and TraceFiles starts as an empty list for each new helper.
            CaptureCnt = 0;
            DataCnt = 0;
            TraceFiles = new List<HSADCCaptureDetails>();
            ExpDataCnt = 0;
        }
        public int CaptureCnt = 0;
        public int DataCnt = 0;
        public double ExpDataCnt = 0;
        public List<HSADCCaptureDetails> TraceFiles = null;
        /// <summary>
        /// Gets the a capture previously stored
        /// </summary>
        /// <param name="userDat">User Dat from the queued user inputs</param>
        /// <param name="dutTy">DUT type from the queued user inputs</param>
        /// <param name="vCLev">VCLevel from the queued user input</param>
        /// <param name="fileFound">Checks if a file found</param>
        public string GetCapture(HSADCUserDat userDat, HSADCDUTType dutTy, HSADCVcVltLev vCLev, out bool fileFound)
        {
            // When no match is found or an error is logged, returns an empty string with fileFound
            // false; callers should test fileFound, not the string.
            string str = "";
            fileFound = false;
            try
            {
                HSADCCaptureDetails caps;
                if (TraceFiles != null)
                {
                    // The first match on DUT type and user data wins when several captures share
                    // them; voltage level is ignored here.
                    caps = TraceFiles.Find(x => x.DUTTy == dutTy && x.UserDat == userDat);
                    // For Cable, the voltage level must match too, and this search replaces the
                    // first one, so a cable capture at a different level is not returned.
                    if (dutTy == HSADCDUTType.Cable)
                        caps = TraceFiles.Find(x => x.DUTTy == dutTy && x.UserDat == userDat && x.VCLev == vCLev);
                    if (caps != null)
                    {
                        fileFound = true;
                        str = caps.FileName;
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADC Helper GetCapture " + e.ToString());
            }
            return str;
        }

        /// <summary>
        /// Static, so this flag is shared by every HSADCHelper instance.
        /// </summary>
        public static bool IsHSADCMultiCap = true;
    }
    /// <summary>
    /// Class with HSADC captures details stored earlier.
    /// </summary>
    public class HSADCCaptureDetails
    {
        /// <summary>
        /// Constructor for HSADC Capture details
        /// </summary>
        /// <param name="userDat">User data is as Waveforms, ClockRecovered Clock, Jitter data etc</param>
        /// <param name="fileName">Usr file to be fetched from </param>
        /// <param name="dUTTy">What was the DUTType</param>
        /// <param name="vCLev">Voltage level</param>
        public HSADCCaptureDetails(HSADCUserDat userDat, string fileName, HSADCDUTType dUTTy, HSADCVcVltLev vCLev)
        {
            UserDat = userDat;
            FileName = fileName;
            DUTTy = dUTTy;
            VCLev = vCLev;
        }
        /// <summary>
        /// Each field defaults to NONE or empty, and the constructor sets all four.
        /// </summary>
        public HSADCUserDat UserDat = HSADCUserDat.NONE;
        public string FileName = "";
        public HSADCDUTType DUTTy = HSADCDUTType.NONE;
        public HSADCVcVltLev VCLev = HSADCVcVltLev.NONE;
    }

}
