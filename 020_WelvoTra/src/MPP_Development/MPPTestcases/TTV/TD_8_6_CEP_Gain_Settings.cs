/*
 * Turns a characterization capture from the tester into a recorded result. ExecuteTestcase opens
 * the tester service for this test id. For a selected test, it waits for status messages, collects
 * every updated message into one QIvalidationhelper, and then closes the service. ValidateTest
 * runs afterwards, validating helper 0 through ValidateSubtest and re-applying the result object's
 * result. With no helper stored, it sets Error and a message asking the user to check the setup
 * and rerun.
 */
#region
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using TelroTra;
using QiDataResultsModel;
using static WelvoTra.ModuleHelperTPT;
#endregion
namespace WelvoTra.MPP_Development.MPPTestcases.TTV
{
    public class TD_8_6_CEP_Gain_Settings : iTestCase
    {
        #region
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_6_CEP_Gain_Settings()
        {
            // The helper list is created empty, so validating before a capture goes to the Error
            // branch.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Stop_Service below runs whether or not this branch is taken.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)StatusMessageSource.CharacterizationTest));
                // A single helper holds the whole capture, and ValidateTest reads only that first
                // entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No helper means no capture took place, either because the test was unselected or
                // because ExecuteTestcase did not run.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            try
            {
            }
            catch (Exception)
            {
            }
            return status;
        }
    }
}
