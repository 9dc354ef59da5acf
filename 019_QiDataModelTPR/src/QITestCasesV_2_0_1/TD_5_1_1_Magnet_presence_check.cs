/*
 * Records a manual magnet presence check. The operator lays magnetic field viewing film over the
 * active area of the BSUT and judges the result. When the test case is selected, ExecuteTestcase
 * clears the tester's previous test case, shows a PASS/FAIL prompt with an image, and stores the
 * operator's choice as step 1. Both ValidateTest overloads return false without doing any work.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_5_1_1_Magnet_presence_check : iTestCase
    {
        #region Variables

        QI_TesterCommCfg m_ObjComm = null;

        TestCaseDetails testObj = null;

        public TestCaseDetails testCase { get => testObj; set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set { m_ObjComm = value; } }

        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set { _qivalidation = value; } }
        #endregion

        public TD_5_1_1_Magnet_presence_check()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool returnValue = false;
            // Nothing is recorded for an unselected test case, and testCase must be assigned
            // before this call or the property read throws.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                QITestResult rawpackettest = new QITestResult("TD_5_1_1 : Test for BSUT", 1);
                WebUIMessageReply property = FWAppObj.FWHost.ShowMessage("Please Place the magnetic field viewing film over the active area of BSUT.", "MagneticPresenceTestCase.png", FWAppObj.FWHost.AppDisplayName, new List<string> { "PASS", "FAIL" });
                // The chosen text is parsed as a TestResult member name. If it matches no member,
                // TryParse leaves result at the enum's default (zero) value, and that value is
                // recorded.
                Enum.TryParse(property.SelectedComboBoxValue, out TestResult result);
                rawpackettest.TestResult = result;
                if (rawpackettest.TestResult == TestResult.PASS) rawpackettest.UpdateTestDesc("");
                else rawpackettest.UpdateTestDesc("");

                testCase.TestResultObject.AddTest(rawpackettest);
            }

            // This is false on every path; the outcome is carried in testCase.TestResultObject.
            return returnValue;
        }

        public bool ValidateTest()
        {
            bool returnValue = false;
            return returnValue;
        }

        public bool ValidateTest(QITestResult qITest)
        {
            bool returnValue = false;
            return returnValue;
        }
    }
}
