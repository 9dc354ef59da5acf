/*
 * Drives a configuration-phase test section on the tester and converts the capture into a result.
 * Creating the object sets the configuration-phase check flag. ExecuteTestcase then starts the
 * service and, for a selected test, starts the version 2.0.1 configuration-phase case with 10 and
 * one PRx CPX configuration, waits for messages and stores them as one helper. ValidateTest reads
 * that helper and records the outcome, logging any exception to the debug logger with the method
 * name instead of throwing.
 */
#region
using System;
using System.Collections.Generic;

using AppFrameWork;

using PelvoTec;

using QiDataResultsModel;

using static WelvoTra.ModuleHelperTPT;
#endregion
namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_10_PRX_CPX_CFG_S06_BPX_002 : iTestCase
    {

        #region
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_10_PRX_CPX_CFG_S06_BPX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Set at construction, not at run time, so merely creating this test case sets the
            // shared flag.
            testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The number of PRx CPX configurations passed to the tester for this run.
                int noOfPRx_CPXCfg = 1;
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 10, noOfPRx_CPXCfg);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)StatusMessageSource.CharacterizationTest));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // An empty list means the test was unselected or ExecuteTestcase never ran.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so the caller still gets false and the
                // result object keeps whatever was set before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;

            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return status;
        }
    }
}
