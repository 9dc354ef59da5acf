/*
 * Asks the operator to judge the magnet presence check by eye and stores that judgment as a single
 * subtest. ExecuteTestcase does all the work when the case is selected. It clears the previous
 * case on the tester and shows a prompt with an image and PASS/FAIL choices. It then parses the
 * chosen text into a TestResult and adds one QITestResult to the case's result object. No tester
 * messages are captured, so nothing is added to the validation helper list in this class.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_5_1_1
    /// </summary>
    public class TD_5_1_1_Magnet_presence_check : iTestCase
    {
        /// <summary>
        /// testcase object for test case information
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// OBject for tester communication
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// list of Validation objects
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// TD_5_1_1
        /// </summary>
        public TD_5_1_1_Magnet_presence_check()
        {
            // The tester communication object comes from the static factory on QI_TesterCommCfg,
            // and the helper list starts empty so callers can read it without a null check.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Execute Actual Test case 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool isPassed = false;

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The subtest is numbered 1 and is attached to the case result only after the
                // operator has answered the prompt.
                QITestResult qITest = new QITestResult("TD_5_1_1 : Test for BSUT", 1);

                WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Please Place the magnetic field viewing film over the active area of BSUT.", "MagneticPresenceTestCase.png", FWAppObj.FWHost.AppDisplayName, new List<string>() { "PASS", "FAIL" });
                TestResult newStatusInCOmboOrNew;
                // Enum.TryParse matches the reply text to a TestResult member name,
                // case-sensitively. "PASS" and "FAIL" map to those members, while an unparsable or
                // null reply leaves the enum's zero value.
                Enum.TryParse(reply.SelectedComboBoxValue, out newStatusInCOmboOrNew);
                qITest.TestResult = newStatusInCOmboOrNew;
                if (qITest.TestResult == TestResult.PASS)
                    qITest.UpdateTestDesc("");
                else
                    qITest.UpdateTestDesc("");
                testCase.TestResultObject.AddTest(qITest);
            }
            return isPassed;
        }

        /// <summary>
        /// Validating execuited test case and update test status.
        /// </summary>
        public bool ValidateTest()
        {
            bool isValidate = false;
            return isValidate;

        }
        /// <summary>
        /// Validating execuited test case and update test status.
        /// </summary>
        public bool ValidateTest(QITestResult qITest)
        {
            bool isValidate = false;

            return isValidate;
        }
    }
}
