using AppFrameWork;

namespace TelroTraTPR
{
    /// <summary>
    /// Test execution status reported by the TPR tester (the TPR twin of DorvoNor.TestExecutionStatus).
    /// </summary>
    public class TestExecutionStatus
    {
        public bool IsUserActionpending = false;
        public int TestCaseNo = 0;
        public int SubTestCaseNo = 0;
        public int TestStepId = 0;
        public TestStatus testStatus = TestStatus.NONE;
        public TestAction testAction = TestAction.NONE;
        public EventType eventType = EventType.NONE;
    }
}
