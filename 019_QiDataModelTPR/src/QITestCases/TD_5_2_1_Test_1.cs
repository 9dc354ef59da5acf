/*
 * Repeats the same capture three times against the BSUT and checks the phase control reported in
 * each run. Each run starts the tester sequence, lets the operator proceed, waits for the status
 * message defined by AddStatusMsgs and stores the captured messages as one QIvalidationhelper.
 * After three full runs the list therefore holds three entries in run order. A skip during any run
 * marks the case SKIPPED, stops the service and returns early. ValidateTest then reports SKIPPED
 * as Empty; otherwise it checks the three captures as subtests C01 to C03.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_2_1_Test_1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;//Changed to QI_TesterCommCfg from iTesterCommCfg
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #region TD_5_2_1_Test_1
        /// <summary>
        /// Starts with an empty helper list. Each completed run appends one entry, and ValidateTest
        /// reads the entries by position.
        /// </summary>
        public TD_5_2_1_Test_1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region ExecuteTestcase
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Started before the selection check. Stop_Service is called on every path that
            // returns, including each early return after a skip.
            ObjComm.Start_Service(testObj.TestId.ToString(), null, false, (int)CommonMsgs.MsgType.M_SSAGMT_OP);
            if (testCase.TestResultObject.m_IsSelected)
            {
                string msgCaption = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase ot not," + System.Environment.NewLine
                                   + "Update PASS if enters. else FAIL" + System.Environment.NewLine;
                string promptUsermsgVr = "Pass if enteres into Power Transfer Phase as FAIL ";
                // 1. while conducting TD 5.2.1 , make sure the Phase control is CDC (Current Dependent control)
                // 2. validate currnet control phae in the first message from BSUT(course prop message)
                // 3. vilidate the phase parameters with the standard values and update the result

                #region First Try
                ObjComm.StartTestCase(3, 1, CoilType.Default, false, true, true);//--subtest1---> PTC = CDC  // Digital Ping
                ObjComm.Pol_UserInteractions(TestAction.PROCEED, CoilType.Tx_1, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Checked after this run's wait. If the flag is set, the run's capture is not
                // stored and the remaining runs are abandoned.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at 1st run", 1);
                    ObjComm.Stop_Service(testObj.TestId, null, false);
                    return result;
                }
                // Tells the operator how many repeats remain before the next run starts.
                StatusWindow.Status = "Repeat Test Case 2 more times!";
                StatusWindow.RunTimertoPausestatus(10000);
                // Getupdatedmsgs supplies this run's messages. The first run becomes index 0,
                // which ValidateTest checks as subtest C01.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest3_7_8_9_ForFC, CoilType.Default));                      
                #endregion
                #region Second Try
                ObjComm.StartTestCase(3, 1, CoilType.Default, false, true, true);//--subtest1---> PTC = CDC  // Digital Ping
                ObjComm.Pol_UserInteractions(TestAction.PROCEED, CoilType.Tx_1, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at 2nd run", 1);
                    ObjComm.Stop_Service(testObj.TestId, null, false);
                    return result;
                }
                StatusWindow.Status = "Repeat Test Case 1 more time!";
                StatusWindow.RunTimertoPausestatus(10000);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest3_7_8_9_ForFC, CoilType.Default));
                #endregion
                #region Third Try
                ObjComm.StartTestCase(3, 1, CoilType.Default, false, true, true);//--subtest1---> PTC = CDC  // Digital Ping
                ObjComm.Pol_UserInteractions(TestAction.PROCEED, CoilType.Tx_1, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at 3rd run", 1);
                    ObjComm.Stop_Service(testObj.TestId, null, false);
                    return result;
                }

                // The third run has no status prompt because no further repeat follows.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest3_7_8_9_ForFC, CoilType.Default));
                #endregion
            }
            ObjComm.Stop_Service(testObj.TestId, null, false);

            return result;
        }
        #endregion

        public bool ValidateTest()
        {
            bool result = false;

            #region TestCase_Validation
            // A skipped case is reported as Empty rather than SKIPPED, and no captures are
            // checked.
            if (testCase.TestResultObject.TestResult == TestResult.SKIPPED)
                testCase.TestResultObject.TestResult = TestResult.Empty;
            else
            {
                // The subtests are added to the case's own result object, and its state is then
                // passed back through UpdateTestResult.
                result = ValidateTest(testCase.TestResultObject);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            #endregion

            return result;
        }
     

        public bool ValidateTest(QITestResult qITest)
        {
            bool result = false;
            try
            {
                // Needs all three captures, since a skipped run stores nothing. With fewer, the
                // result is NA with a re-run hint.
                if (qIvalidationhelpers.Count > 2)
                {
                    QITestResult test1 = new QITestResult("TD_5.2.1(1): Establish_Communication_with_BSUT_and_Regulate_Vr(8.5V)", (int)TestCollInd.C01);
                    // Each capture's phase control is checked with the same arguments, including
                    // 8.5, which matches the 8.5V in the subtest names. The three checks differ
                    // only in the capture index and column.
                    m_ObjComm.objhelper.ValidateBSUT_PTC(test1, qIvalidationhelpers[0].QIPhaseControl, 8.5, 2, false, false);
                    qITest.AddTest(test1, true);
                    QITestResult test2 = new QITestResult("TD_5.2.1(2): Establish_Communication_with_BSUT_and_Regulate_Vr(8.5V)", (int)TestCollInd.C02);
                    m_ObjComm.objhelper.ValidateBSUT_PTC(test2, qIvalidationhelpers[1].QIPhaseControl, 8.5, 2, false, false);
                    qITest.AddTest(test2, true);
                    QITestResult test3 = new QITestResult("TD_5.2.1(3): Establish_Communication_with_BSUT_and_Regulate_Vr(8.5V)", (int)TestCollInd.C03);
                    m_ObjComm.objhelper.ValidateBSUT_PTC(test3, qIvalidationhelpers[2].QIPhaseControl, 8.5, 2, false, false);
                    qITest.AddTest(test3, true);
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.NA);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
                }
            }
            catch (Exception Ex)
            {
                // Failures are logged with the test id and do not propagate to the engine.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOGGING, testCase.TestId + " -> ValidateTest()" + Ex);
            }
            return result;
        }

        /// <summary>
        /// Describes the single message the waits look for, together with the texts shown to the
        /// operator while it is missing and once it has arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> mlist1 = new List<StatusMessageElement>();
            StatusMessageElement msg1 = new StatusMessageElement(MsgType.M_SSAGMT_OP, false, 1);
            msg1.strReceivedExpData = "Tester establishes Communication with BSUT, keep coil atleast 30 Secs";
            msg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil";
            mlist1.Add(msg1);
            return new StatusMessage(mlist1, 4);
        }
    }
}
