using AppFrameWork;

namespace DorvoNor
{
    /// <summary>
    /// TestExecutionStatus
    /// </summary>
    public class TestExecutionStatus
    {
        /// <summary>
        /// IsUserActionpending
        /// </summary>
        public bool IsUserActionpending = false;
        /// <summary>
        /// TestCaseNo
        /// </summary>
        public int TestCaseNo = 0;
        /// <summary>
        /// SubTestCaseNo
        /// </summary>
        public int SubTestCaseNo = 0;
        /// <summary>
        /// TestStepId
        /// </summary>
        public int TestStepId = 0;
        /// <summary>
        /// testStatus
        /// </summary>
        public TestStatus testStatus = TestStatus.NONE;
        /// <summary>
        /// testAction
        /// </summary>
        public TestAction testAction = TestAction.NONE;
        /// <summary>
        /// eventType
        /// </summary>
        public EventType eventType = EventType.NONE;
    }
}
