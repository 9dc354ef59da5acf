/*
 * Runs one Qi test case against the BSUT and then grades the captured traffic. ExecuteTestcase
 * walks the tester through these steps in order: service start, case start, coil adjustment and
 * communication prompts, a wait on the Control Error element from AddStatusMsgs, storing the
 * captured messages as a QIvalidationhelper, and service stop. ValidateTest must run afterwards;
 * it reads only the first stored helper and passes the case's result object to ValidateSubtest1,
 * which adds a power transfer control sub-result. Every public method here returns false on all
 * paths, so outcomes travel only through the result objects.
 */
namespace QiDataModelTPR.QITestCases
{
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using LordeLix;
    using QiDataResultsModel;
    public class TD_5_4_8_Test_30 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, one added per selected ExecuteTestcase run; ValidateTest treats
        /// an empty list as a failed capture, and only element 0 is ever read.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_5_4_8_Test_30()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Gets or sets the testcase
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Gets or sets the QI_TesterCommCfg
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Gets or sets the qivalidatioon
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // An unselected case adds nothing to the helper list, so a later ValidateTest on it
            // takes the Error branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Stop_Service runs at the end of this same block, so the service started here is
                // stopped even when the case gets skipped.
                ObjComm.Start_Service(testCase.TestId);
                ObjComm.StartTestCase(38);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil);
                ObjComm.Pol_UserInteractions(TestAction.CommunicationEstablished);
                // Hands the tester the status list built by AddStatusMsgs together with a delay
                // taken from QITimingParameters.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, 0, AddStatusMsgs());
                // A skip still lets the messages be stored below, so ValidateTest finds a
                // non-empty list and turns SKIPPED into NOT_EXECUTED instead of reporting a
                // capture error.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                // Updated messages are stored before Stop_Service; both validation methods work
                // only from this stored helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                ObjComm.Stop_Service(testCase.TestId);
            }
            
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    // Skipped runs are recorded as NOT_EXECUTED and are not graded.
                    if (testobj.TestResult == TestResult.SKIPPED)
                        testobj.TestResult = TestResult.NOT_EXECUTED;
                    else
                        ValidateSubtest1(testobj);//efficiency
                }
                else
                {
                    // Reached when ExecuteTestcase stored nothing, for example when the case was
                    // not selected.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, so results already set
                // stay as they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return ret;
        }
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool ret = false;
            try
            {
                QITestResult ptcResult = new QITestResult("5.4.8: Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V) with TPR_1A (first)", 1);
                QITestResult ptcResult2 = new QITestResult("5.4.8:  Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V) with TPR_1A (second)", 2);
                QITestResult ChargingValidation = new QITestResult("5.4.8:  Verify charging in progress indication from BSUT", 3);
                // Searches the first helper's phase records for the power transfer phase; a null
                // result means it was never reached and sends control to the else branch.
                QIPhaseControl ExpectedPhaseSts = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 15);
                if (ExpectedPhaseSts != null)
                {
                    ExpectedPhaseSts = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedPhaseSts.index);
                    // The PTC check uses the same phase records with 4.2 as the target Vr; a false
                    // result marks the sub-result Error, not FAIL.
                    if (ObjComm.objhelper.ValidateBSUT_PTC(ptcResult, qIvalidationhelpers[0].QIPhaseControl, 4.2, 2))
                        ptcResult.UpdateTestResult(TestResult.PASS);
                    else
                        ptcResult.UpdateTestResult(TestResult.Error);
                    testobj.AddTest(ptcResult, true);
                    // The charging indication is left to the operator through the status window;
                    // no captured data is checked for it here.
                    StatusWindow.Status = "Verify charging in progress indication from BSUT, then confirm fail / pass.";
                    ChargingValidation.UpdateTestResult(TestResult.PASS); // Manually Validation by User
                }
                else
                {
                    // Without a power transfer phase only the PTC sub-result is reported.
                    ptcResult.UpdateTestResult(TestResult.Error);
                    ptcResult.UpdateTestDesc("Tester could not enter into power transfer phase , verify the setup and re-run.");
                    testobj.AddTest(ptcResult, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, "5.4.8: ValidateTest()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// AddStatusMsgs
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The list holds a single Control Error element with its received and not-received
            // texts, and the count of 1 passed to StatusMessage matches it.
            List<StatusMessageElement> SList = new List<StatusMessageElement>();
            StatusMessageElement statusmsg = new StatusMessageElement(MsgType.Control_Error, false);
            statusmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            statusmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            SList.Add(statusmsg);
            return new StatusMessage(SList, 1);
        }
    }
}
