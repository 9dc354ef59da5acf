/*
 * Summary counts for a set of test results. GetTestResultCount builds one from a list of
 * TestCaseDetails: Total comes from the catalog of available tests, Selected from the list's
 * length, and each case is counted under exactly one result bucket.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace QiDataResultsModel
{
    public class TestResultsData
    {
        public int Total = 0;
        public int Selected = 0;
        public int Pass = 0;
        public int Fail = 0;
        public int Inconclusive = 0;
        public int NotRun = 0;
        public int Other = 0;

        /// <summary>
        /// Every count is an optional argument defaulting to 0, so new TestResultsData() gives an
        /// all-zero summary.
        /// </summary>
        public TestResultsData(int total = 0, int selected = 0, int pass = 0, int fail = 0, int incon = 0, int notrun = 0, int others = 0)
        {
            Total = total;
            Selected = selected;
            Pass = pass;
            Fail = fail;
            Inconclusive = incon;
            NotRun = notrun;
            Other = others;
        }

        /// <summary>
        /// Total does not depend on testCaselst. It sums the sizes of the lists in
        /// CommonHelper.AllAvailableTestList (lists of 3 and 5 give 8) and uses
        /// TotalMOITestCaseCountWithoutCoil only when that sum is 0. Each selected case adds to
        /// exactly one bucket, with NONE counted as not run, so Pass+Fail+Inconclusive+NotRun+Other
        /// equals Selected.
        /// </summary>
        public static TestResultsData GetTestResultCount(List<TestCaseDetails> testCaselst)
        {
            TestResultsData testResults = new TestResultsData(0, 0, 0, 0, 0, 0, 0);

            int total = 0;
            int selected = 0;
            int pass = 0;
            int fail = 0;
            int incon = 0;
            int notrun = 0;
            int others = 0;

            try
            {
                total = 0;
                foreach (var tests in CommonHelper.AllAvailableTestList)
                {
                    total += tests.Value.Count();
                }
                if (total == 0)
                    total = CommonHelper.TotalMOITestCaseCountWithoutCoil;
                selected = testCaselst.Count();
                for (int tc = 0; tc < selected; tc++)
                {
                    if (testCaselst[tc].TestResultObject.TestResult == TestResult.PASS)
                        pass++;
                    else if (testCaselst[tc].TestResultObject.TestResult == TestResult.FAIL)
                        fail++;
                    else if (testCaselst[tc].TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                        incon++;
                    else if (testCaselst[tc].TestResultObject.TestResult == TestResult.NONE)
                        notrun++;
                    else
                        others++;
                }
                // The result is built only after every count is complete, so a failure inside the
                // try returns the all-zero object created above.
                testResults = new TestResultsData(total, selected, pass, fail, incon, notrun, others);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, AppFrameWork.StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return testResults;
        }
    }
}
