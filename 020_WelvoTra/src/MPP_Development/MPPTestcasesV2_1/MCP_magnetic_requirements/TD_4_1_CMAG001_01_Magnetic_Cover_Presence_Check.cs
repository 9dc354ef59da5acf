/*
 * Runs no capture of its own and reports the magnetic-cover presence test as INCOMPLETE.
 * ExecuteTestcase only marks the result INCOMPLETE, so ValidateTest finds an empty capture list
 * unless qIvalidationhelpers is assigned from outside. With a capture supplied, ValidateSubtest
 * checks the 128kHz and 360kHz assertions, asks the operator to remove the magnetic cover, and
 * again marks the test INCOMPLETE.
 */
using AppFrameWork;
using TelbeTix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace WelvoTra.MPP_Development.MPPTestcasesV2_1.MCP_magnetic_requirements
{
    public class TD_4_1_CMAG001_01_Magnetic_Cover_Presence_Check : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #region ITestKernel Members
        public TestCaseDetails testCase { get { return this.testObj; } set { this.testObj = value; } }
        /// <summary>Gets or sets the object comm.</summary>
        /// <value>The object comm.</value>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>Gets or Sets the IValidation QiMsg packets.</summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }

        /// <summary>Initializes a new instance of the <see cref="TD_4_1_CMAG001_01_Magnetic_Cover_Presence_Check"/> class.</summary>
        public TD_4_1_CMAG001_01_Magnetic_Cover_Presence_Check()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Resets the class-level MPP_Helper flag that the FOD test's constructor sets to true.
            // Whichever constructor runs last decides its value.
            MPP_Helper.isMultipleCondition = false;
        }

        /// <summary>Executes the testcase.</summary>
        /// <returns>true if execution completed successfully otherwise false</returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            
            // Assigns the property directly instead of calling UpdateTestResult. No service is
            // started, so nothing is added to qIvalidationhelpers here.
            this.testCase.TestResultObject.TestResult = TestResult.INCOMPLETE;

            return retVal;

        }

        /// <summary>Validats the test.</summary>
        /// <returns>Compliance Validation Result.</returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            // Only the first capture is graded; an empty list gives INCOMPLETE with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;
        }
        /// <summary>
        /// Validates the TestXX subtest.
        /// </summary>
        /// <param name="testobj">The testobj.</param>
        /// <param name="QiPktData">The qi PKT data.</param>
        /// <returns>a bool</returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            QITestResult TestResult1 = new QITestResult("Verify XCE data packets as set S1", 1);
            QITestResult TestResult2 = new QITestResult("Verify CE data packets as set S2", 2);
            try
            {
                int AssertStIndex = 0;
                int StopInd = QiPktData.tcParams.TestStopInd;
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool flag = false;
                // Both checks write into TestResult1 and advance AssertStIndex by ref. A failed
                // check returns early, and the finally block still reports both sub-results.
                flag = ObjComm.obj_MPPhelper.CheckForAssertionStatus(TestResult1, _128kHzAssertion, ref AssertStIndex, "128kHz", true);
               
                if (!flag)
                    return retVal;


                flag = ObjComm.obj_MPPhelper.CheckForAssertionStatus(TestResult1, _360kHzAssertion, ref AssertStIndex, "360kHz", true);
                if (!flag)
                    return retVal;

                // The prompt appears only after both assertions pass. The main result is then set
                // to INCOMPLETE whatever happened before.
                DialogResult result = FWAppObj.FWHost.ShowMessage("Please remove the magnetic cover from PRx product and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                // TestResult2 is never updated in this method, so it is merged in its initial
                // state.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { TestResult1, TestResult2 });
            }
            return retVal;
        }
    }
    #endregion
}
