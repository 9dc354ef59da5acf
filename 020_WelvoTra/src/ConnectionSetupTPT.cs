using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra
{
    public class ConnectionSetupTPT : iUIConnectionSetup
    {
        /// <summary>
        /// Returns at once without stopping anything; callers get no signal of whether a run
        /// halted.
        /// </summary>
        public void ForceStopCurrentExecution() { }

    }
}
