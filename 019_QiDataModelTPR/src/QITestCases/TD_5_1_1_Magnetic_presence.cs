/*
 * Implements a manual test case. The operator places magnetic field viewing film over the BSUT's
 * active area and answers PASS or FAIL in a dialog, and that answer becomes the one subtest result
 * added to the case. The verdict is recorded during execution rather than in a validation step.
 * The engine afterwards folds the selected subtests in TestList into the case result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_1_1_Magnetic_presence : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;//Changed to QI_TesterCommCfg from iTesterCommCfg
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Sets up its own communication object and an empty helper list. The engine replaces
        /// ObjComm with its shared object before calling ExecuteTestcase.
        /// </summary>
        public TD_5_1_1_Magnetic_presence()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region iTestCase Members
        public bool ExecuteTestcase()
        {
            bool result = false;
            // When the case's result object is not selected, nothing is prompted and no subtest is
            // added.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                QITestResult testResultObj = new QITestResult("TD_5_1_1 : Test for BSUT", (int)TestCollInd.C01);                
                
                // The two list entries become the dialog choices, and the chosen text comes back
                // in SelectedComboBoxValue.
                WebUIMessageReply wbreply = FWAppObj.FWHost.ShowMessage("Please Place the magnetic field viewing film over the active area of BSUT.", "MagneticPresenceTestCase.png"
                    , FWAppObj.FWHost.AppDisplayName, new List<string>() { "PASS", "FAIL" });
                TestResult res;
                // The return value of TryParse is not checked. "PASS" gives TestResult.PASS, while
                // a reply that is not a TestResult name leaves res at default(TestResult), the
                // enum's zero value.
                Enum.TryParse(wbreply.SelectedComboBoxValue, out res);
                testResultObj.TestResult = res;
                if (testResultObj.TestResult == TestResult.PASS)
                {
                    testResultObj.UpdateTestDesc("", (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
                }
                else
                    testResultObj.UpdateTestDesc("", (int)CommonHelper.TestDescResultIndex.FREE_TEXT);

                // This subtest is the only entry this case adds to its result object's list.
                testCase.TestResultObject.AddTest(testResultObj, true);
            }
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            return result;
        }
        public bool ValidateTest(QITestResult qITest)
        {
            bool result = false;

            return result;
        }
        #endregion
    }
}
