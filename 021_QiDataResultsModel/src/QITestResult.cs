/*
 * Builds a tree of test results, where each node holds a name, a verdict, a description and child
 * nodes in TestList. AddTest folds each child's verdict into its parent through UpdateTestResult,
 * so a parent becomes FAIL once any added child fails. Descriptions build up one line per call,
 * and in the USBPD2_0 and USBPD3_0 application modes every number in the text is rounded to three
 * decimals. The reset methods return a node, and optionally its whole subtree, to the Invalid
 * state. The protocol capture index and the capture start and stop times link a result to its
 * capture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using AppFrameWork;
using QiDataResultsModel.BEClassObj;

namespace QiDataResultsModel
{
    /// <summary>
    /// Public fields let callers read and write the tree directly. A node built with the
    /// parameterless constructor gets only the field initializers.
    /// </summary>
    [Serializable]
    public class QITestResult
    {
        //Public Members
        public string TestName = "";
        public TestResult TestResult = AppFrameWork.TestResult.Invalid;
        public string TestDesc = "";
        public List<QITestResult> TestList = new List<QITestResult>();

        public int ProtCaptureIndex = -1;  // used to correlate protocol in csv to wpt.
        public double dStartCapTime = 0d;
        public double dStopCapTime = 0d;
        public CoilType TestCoilType = CoilType.INVALID;
        public QiPositionInfo qiCoilPosition = new QiPositionInfo();
        public SupportedPowerProfile iSupportProfile = SupportedPowerProfile.T1_NONQ1_PROFILE;
        public TestNotification Testnotification = AppFrameWork.TestNotification.None;
        public ComplianceSubtestEnum m_SubtestEnum = ComplianceSubtestEnum.NOT_DEFINED;
        public bool m_IsSelected = false;

        //Constructor
        public QITestResult(string title, int indentLevel)
        {
             // The test name is rewritten only when the host runs in USBPD2_0 mode. The
             // indentLevel argument is passed on to Init, which does not read it.
             if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.USBPD2_0)
                     Init(Overwrite_MPP_TPR_V_2_0_1_TestID(title), indentLevel);
                else
                     Init(title, indentLevel);

        }

        private string Overwrite_MPP_TPR_V_2_0_1_TestID(string testName)
        {
            string overwritedtestname = testName;
                        
            // Every "TD_1_" in the name is replaced, so "TD_1_5" becomes "TD_5". Names without
            // that text are kept as they are.
            if (testName.Contains("TD_1_")) 
                  overwritedtestname = testName.Replace("TD_1_", "TD_");
    
            
            return overwritedtestname;
        }

        public QITestResult(string testName)
        {
            Init(testName, 0);
        }

        public QITestResult()
        {

        }
            
        //Initialize the member as Constructor common Code
        private void Init(string testName, int testInd)
        {
            // These assignments repeat the field initializers, so a constructed node starts with
            // the Invalid verdict, empty text and a new empty child list.
            TestName = testName;
            TestResult = AppFrameWork.TestResult.Invalid;
            TestDesc = "";
            TestList = new List<QITestResult>();
            m_SubtestEnum = ComplianceSubtestEnum.NOT_DEFINED;
            m_IsSelected = false;
            iSupportProfile = SupportedPowerProfile.T1_NONQ1_PROFILE;
            Testnotification = AppFrameWork.TestNotification.None; 


        }

        //Reset the test Result of the same
        public void Reset()
        {
            try
            {
                TestResult = AppFrameWork.TestResult.Invalid;
                TestDesc = "";
                // Only the direct child list is dropped. The children's own fields are left as
                // they were.
                TestList.Clear();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "USBPD : ModuleHelper : Reset() - ", ex);                
            }
        }

        //Reset the test result of the same and of all its sub tests
        public void ResetTestResults()
        {
            try
            {
                TestResult = AppFrameWork.TestResult.Invalid;
                TestDesc = "";
                // The walk starts at this node, so the subtree is cleared and this node's TestList
                // ends up empty.
                ClearTestListResults(this);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "USBPD : ModuleHelper : ResetTestResults() - ", ex);
            }
        }

        private void ClearTestListResults(QITestResult test)
        {
            try
            {
                test.TestResult = AppFrameWork.TestResult.Invalid;
                test.TestDesc = "";
                // Children are cleared depth first before the list is emptied, so any node still
                // held elsewhere is also reset to Invalid with empty text.
                foreach (QITestResult subTest in test.TestList)
                {
                    ClearTestListResults(subTest);
                }
                test.TestList.Clear();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "USBPD : ModuleHelper : ClearTestListResults() - ", ex);
            }
        }


        //Update The test result proper; reqInd, as UpdateTestDesc's, is not read
        public void UpdateTestResult(TestResult res, int reqInd = -1)
        {
            // FAIL is sticky and ignores later input. PASS stays PASS unless res is FAIL, so
            // adding SKIPPED or Invalid to a passing test keeps PASS. From SKIPPED, Invalid or any
            // other state, res is taken as given. For example, Invalid+PASS gives PASS, then
            // +SKIPPED stays PASS, then +FAIL gives FAIL, and a later +PASS stays FAIL.
            if(TestResult == AppFrameWork.TestResult.FAIL)
            { }
            else if (TestResult == AppFrameWork.TestResult.PASS)
            {
                if (res == AppFrameWork.TestResult.FAIL)
                    TestResult = res;
                else
                    TestResult = AppFrameWork.TestResult.PASS;

            }
            else if (TestResult == AppFrameWork.TestResult.SKIPPED)
            {
                TestResult = res;
            }
            else  // not keeping track of all results, if test fails, then just keep saying test failed..
                TestResult = res;
        }

        // Update the Test Description
        public void UpdateTestDescWithoutDecimalRounding(string strTesDesc, int iProtCaptureIndex = -1)
        {
            // An empty string adds nothing. A newline goes in only between entries, so no
            // separator comes before the first one.
            if (strTesDesc != "")
            {
                if (TestDesc != "")
                    TestDesc += "\n";

                TestDesc += strTesDesc;
            }
        }

        public void UpdateTestDesc(string strTesDesc, int reqInd = -1)
        {
            if (strTesDesc != "")
            {
                // Numbers are rounded only in the USBPD2_0 and USBPD3_0 modes; reqInd
                // is not read.
                if ((FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.USBPD2_0) || (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.USBPD3_0))
                {
                    string strDesc = round_double_in_text(strTesDesc);
                    // Regex.Replace of a non-empty input cannot return empty, so in practice this
                    // check always takes the rounded text.
                    if (strDesc != "") strTesDesc = strDesc;
                }

                if (TestDesc != "")
                    TestDesc += "\n";

                TestDesc += strTesDesc;
            }
        }

        private string round_double_in_text(string input)
        {
            // Regex pattern to match double values
            string pattern = @"[-+]?[0-9]*\.?[0-9]+";

            // MatchEvaluator delegate to handle each match
            MatchEvaluator evaluator = new MatchEvaluator(round_double_value);

            // Replace matches using the evaluator
            string result = Regex.Replace(input, pattern, evaluator);
            return result;
        }

        private string round_double_value(Match match)
        {
            if (double.TryParse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                // Parsing uses the invariant culture, but ToString() formats in the current
                // culture and drops trailing zeros. For example, "1.23456" becomes "1.235", "1.50"
                // becomes "1.5" and "0.0004" becomes "0".
                return Math.Round(value, 3, MidpointRounding.AwayFromZero).ToString();
            }

            return match.Value; // If not a valid double, return original                    
        }

        public void Map_TestResult_Index_Timing(int protInd, double protStartTime, double protStopTime)
        {
            ProtCaptureIndex = protInd;
            dStartCapTime = protStartTime;
            dStopCapTime = protStopTime;


        }

        //Update the sub test, with autoupdate the test result..
        public void AddTest(QITestResult subTest, bool updateTestRes = true)
        {
            // The child's verdict is folded in before the child is appended. Passing false appends
            // the child without touching this node's verdict.
            if (updateTestRes)
                UpdateTestResult(subTest.TestResult);
            TestList.Add(subTest);
        }
        public void AddTest(List<QITestResult> subTests, bool updateTestRes = true)
        {
            foreach (QITestResult subTest in subTests)
            {
                // Each child is folded in list order. Because FAIL is sticky, the order only
                // matters for PASS against SKIPPED or Invalid starting states.
                var testResult = subTest.TestResult;
                if (updateTestRes)
                    UpdateTestResult(testResult);
                TestList.Add(subTest);

            }
 
        }
    }
}
