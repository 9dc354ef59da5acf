/*
 * Forwards a ping phase test to the same-named QITestCasesV_133 class it holds. Callers set
 * testCase, call ExecuteTestcase, then ValidateTest. Execution pushes the details inward and pulls
 * the inner helper list back. Validation then hands that list to ModuleHelperTPT before the inner
 * check runs.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PingPhase
{    
    public class TD_8_1_1_TEST_PRX_CPX_PNG_S01_TWK_001 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Built once in the constructor and reused by every later call rather than rebuilt per
        /// run.
        /// </summary>
        private QI_Development.QITestCasesV_133.BPP_MPP.PingPhase.TD_8_1_1_TEST_PRX_CPX_PNG_S01_TWK_001
            reflectionTestObj;

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

//Constructor
        public TD_8_1_1_TEST_PRX_CPX_PNG_S01_TWK_001()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PingPhase.TD_8_1_1_TEST_PRX_CPX_PNG_S01_TWK_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This is a static flag, so merely constructing this wrapper sets it, and nothing in
            // this class resets it.
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }

        /// <summary>
        /// Function to execute the test.
        /// </summary>
        /// <returns>Always returns false.</returns>
        public bool ExecuteTestcase()
        {
            bool boolCheck = false;

            // If testCase was never set, the inner object gets null.
            reflectionTestObj.testCase = testObj;

            //Call the Execute()
            reflectionTestObj.ExecuteTestcase();
            // Swaps out the constructor's empty list for the one the inner object exposes after
            // running, so ValidateTest and updateValidationHelper work on the inner list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return boolCheck;
        }

        /// <summary>
        /// Validate the OutPut
        /// </summary>
        /// <returns>Always false.</returns>
        public bool ValidateTest()
        {
            bool TestResult = false;
            // Called before the inner validation. If ExecuteTestcase has not run yet, this passes
            // the constructor's empty list.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            //Call Validate()
            reflectionTestObj.ValidateTest();
            return TestResult;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
