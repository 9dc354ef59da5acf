/*
 * Contract for running mapped tests: resetting configuration and property tables, executing with a
 * rerun count, force-stopping, and loading or saving signal captures with their start and stop
 * times. ExecuteTestCases uses a rerunCount of 1 when the caller omits it.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Interface to perform the Mapped Test execution
    /// </summary>
    public  interface Iengine
    {
        void ResetconfiguraitonAPIs();
        void StopTestExecution();
        void UpdatePropertyTable();
        void UpdateBSUTPropertyTable();
        void UpdatePropertyTable_MPP();
        void updateParentReportFolder();
        void updateTempReport(string folderLocation);
        void ExecuteTestCases(int rerunCount = 1);
        bool Forcestop(bool bComErrOccuered);
        bool LoadSignalCaptureFile(string strFilepath);
        bool SaveCaptureFile(string strDir, string strflename, string strCopyfiles);
        double GetSignalStopTime();
        double GetSignalStartTime();
        void UpdatePktTimeDif(List<QIPktData> pktlist);
        void RunUnitTestCases();
        void ForceStopEvent(bool Isforcestop);
    }
}
