/*
 * Forwards test result and status requests to the shared helper
 * ModuleHelperTPR.m_controllerHelper; this class holds no state of its own.
 */
using System.Collections.Generic;

using global::QiDataResultsModel;
using global::QiDataResultsModel.Models;

namespace QiDataModelTPR {
    public class ResultsControllerTPR : iUIResultsController {
        public TestExecutionPollModel GetTestResults() {
            return ModuleHelperTPR.m_controllerHelper.GetTestResults();
        }
        public Dictionary<string, string> GetTestStatus() {
            return ModuleHelperTPR.m_controllerHelper.GetTestStatus();
        }
    }
}
