/*
 * Holds one result and a modified data string, starting at NONE and empty.
 */
using AppFrameWork;

namespace QiDataResultsModel
{
    public class UnitTestcaseResult
    {
        public TestResult Result = TestResult.NONE;
        public string StrModifiedData = "";
    }
}
