/*
 * Holds the count of test cases for each outcome, plus a total and a repeat-loop label, all
 * starting at zero or empty.
 */
namespace AppFrameWork {
    public class TestResultSummaryModel {
        public int PassCount;
        public int FailCount;
        public int InconclusiveCount;
        public int OtherCount;
        public int notExecutedCount;
        public int TotalTestCaseCount;
        public string RepeatLoop;

        public TestResultSummaryModel() {
            PassCount = 0;
            FailCount = 0;
            InconclusiveCount = 0;
            OtherCount = 0;
            notExecutedCount = 0;
            TotalTestCaseCount = 0;
            RepeatLoop = "";
        }

        /// <summary>
        /// Replaces the five outcome counts with the given values instead of adding to them, and
        /// leaves TotalTestCaseCount and RepeatLoop as they were, so those two must be set
        /// separately.
        /// </summary>
        public void AddTestResultsCount(int pass, int fail, int inconclusive, int other, int notEexecuted) {
            PassCount = pass;
            FailCount = fail;
            InconclusiveCount = inconclusive;
            OtherCount = other;
            notExecutedCount = notEexecuted;
        }
    }
}
