/*
 * Runs a manual magnet presence check that relies on an operator's answer rather than on tester
 * measurements. When the test case is selected, ExecuteTestcase clears the previous test case
 * through the tester API and shows a prompt with an image and PASS/FAIL choices. It then turns the
 * chosen text into a TestResult and adds one result record to the test case's result object.
 * testCase must be set before ExecuteTestcase, since it is read without a null check.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_5_1_1_Magnet_presence_check : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Testcase object.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Tester communication.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_5_1_1_Magnet_presence_check()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the test.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool TestPass = false;
            // Unselected test cases add nothing to the results and skip the operator prompt.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                QITestResult objArmouncementPriorTesting = new QITestResult(
                        "TD_5_1_1 : Test for BSUT",
                        (int)AppFrameWork.DataLogLevels.WITHOUT_COMMAND);


                WebUIMessageReply response;


                // The option "PASS" matches TestResult.PASS, which lets the parse below map the
                // reply straight to the enum.
                response = FWAppObj.FWHost.ShowMessage("Please Place the magnetic field viewing film over the active area of BSUT.",
                            "MagneticPresenceTestCase.png",
                            FWAppObj.FWHost.AppDisplayName,
                            new List<string>() { "PASS", "FAIL" });


                AppFrameWork.TestResult magnetResult;

                // If the reply text matches no member name, TryParse returns false and leaves
                // magnetResult at the enum's default value, which is then recorded as it is.
                Enum.TryParse(response.SelectedComboBoxValue, out magnetResult);

                objArmouncementPriorTesting.TestResult = magnetResult;
                if (objArmouncementPriorTesting.TestResult == TestResult.PASS)
                    objArmouncementPriorTesting.UpdateTestDesc("", -1);
                    else
                    objArmouncementPriorTesting.UpdateTestDesc("", -1);

                testCase.TestResultObject.AddTest(objArmouncementPriorTesting, true);
            }
            return TestPass;
        }

        public bool ValidateTest()
        {
            bool TestPass = false;
            return TestPass;
        }

        public bool ValidateTest(QITestResult qITest)
        {
            bool TestPass = false;
            return TestPass;
        }

    }
}
