/*
 * Implements iUIResultsController by forwarding both calls to the shared
 * ModuleHelperTPT.m_controllerHelper and returning its results unchanged.
 */
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System.Collections.Generic;

namespace WelvoTra
{
    public class ResultsControllerTPT : iUIResultsController
    {
        public TestExecutionPollModel GetTestResults()
        {
            // Needs m_controllerHelper assigned before the first call.
            return ModuleHelperTPT.m_controllerHelper.GetTestResults();
        }

        public Dictionary<string, string> GetTestStatus()
        {
            return ModuleHelperTPT.m_controllerHelper.GetTestStatus();
        }
    }
}
