/*
 * Bundles the app status, the test result list and a summary for one poll of test execution;
 * construction takes a snapshot of the host's current state and connection status.
 */
using AppFrameWork;
using QiDataResultsModel.Models;
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
    public class TestExecutionPollModel
    {
        public StatusModel AppStatus;
        public List<TestResultsModel> TestResults;
        public TestResultSummaryModel Summary;

        public TestExecutionPollModel()
        {
            TestResults = new List<TestResultsModel>();
            AppStatus = new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);
            Summary = new TestResultSummaryModel();
        }
    }
}
