/*
 * Delegates this ping phase case to an inner instance of the matching QITestCasesV_133 class. The
 * intended order is testCase, then ExecuteTestcase, then ValidateTest. The run copies the case
 * details into the inner object and takes its validation helper list. The check passes the
 * details, the inner object and the list to ModuleHelperTPT first.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PingPhase
{    
    public class TD_8_1_2_TEST_PRX_CPX_PNG_S01_WAK_002 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Single inner instance, shared by every call on this wrapper.
        /// </summary>
        private QI_Development.QITestCasesV_133.BPP_MPP.PingPhase.
              TD_8_1_2_TEST_PRX_CPX_PNG_S01_WAK_002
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
        public TD_8_1_2_TEST_PRX_CPX_PNG_S01_WAK_002()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PingPhase.
                TD_8_1_2_TEST_PRX_CPX_PNG_S01_WAK_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Setting this static flag in the constructor means it stays raised for any later
            // reader of testSpecificPhaseCheck.
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }

        /// <summary>
        /// Function to execute the test.
        /// </summary>
        /// <returns>Always returns false.</returns>
        public bool ExecuteTestcase()
        {
            bool boolCheck = false;

            reflectionTestObj.testCase = testObj;

            //Call the Execute()
            reflectionTestObj.ExecuteTestcase();
            // The inner call's bool result is not read; only its helper list is kept.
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
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            //Call Validate()
            reflectionTestObj.ValidateTest();
            return TestResult;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Gives ModuleHelperTPT the incoming group messages plus both lists, this wrapper's
            // first and the inner object's second.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
