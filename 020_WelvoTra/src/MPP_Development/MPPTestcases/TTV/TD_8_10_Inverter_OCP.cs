/*
 * Runs a characterization capture against the tester and turns it into a test result.
 * ExecuteTestcase starts the tester service for the test id. Only when the test is selected does
 * it wait for status messages and wrap everything received in one QIvalidationhelper, and then it
 * stops the service. ValidateTest must come after it: it passes the first stored helper to
 * ValidateSubtest and re-applies the result object's current result. When the list is empty, it
 * sets Error with a rerun hint instead.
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
    public class TD_8_10_Inverter_OCP : iTestCase
    {
        #region
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_10_Inverter_OCP()
        {
            // The tester communication object is fetched with false, and the helper list starts
            // empty, so ValidateTest reports Error until ExecuteTestcase stores a capture.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)StatusMessageSource.CharacterizationTest));
                // One helper is added per run, and ValidateTest reads only index 0.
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
                // Reached when the test was not selected, because the capture step is skipped in
                // that case.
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
