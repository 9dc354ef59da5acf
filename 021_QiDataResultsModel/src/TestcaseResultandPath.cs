/*
 * Pairs one test case's details and test information with its trace path and per-test folder, all
 * starting as empty placeholders.
 */
using AppFrameWork;

namespace QiDataResultsModel
{
    public class TestcaseResultandPath
    {
        public string actualTracePath = "";
        public string actualIndividualTestcaseFolder = "";
        public TestCaseDetails testcaseDetails = new TestCaseDetails(ComplianceTestEnum.NONE, "", TestGroup.COILPROCESS, "", false);
        public Testinformation testinformation = new Testinformation();
    }
}
