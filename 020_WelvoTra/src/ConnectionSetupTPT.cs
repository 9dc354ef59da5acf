/*
 * Force-stops the current run: it clears the host API flag, stops the engine only when the host is
 * busy, then marks host and test execution ready.
 */
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra
{
    public class ConnectionSetupTPT : iUIConnectionSetup
    {
        public void ForceStopCurrentExecution()
        {
            FWAppObj.FWHost.Host_APIState = false;
            if (FWAppObj.FWHost.HostState == HostState.BUSY)
                ModuleHelperTPT.m_controllerHelper._engine.Forcestop(false);
            FWAppObj.FWHost.HostState = HostState.READY;
            FWAppObj.FWHost.TestExecutionState = HostState.READY;
        }

    }
}
