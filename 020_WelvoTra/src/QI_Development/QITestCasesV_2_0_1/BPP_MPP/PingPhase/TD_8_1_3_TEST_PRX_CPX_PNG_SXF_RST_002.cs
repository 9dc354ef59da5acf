/*
 * Runs this ping phase case by forwarding to the inner QITestCasesV_133 object of the same name.
 * ExecuteTestcase must follow the testCase assignment and precede ValidateTest. It both supplies
 * the inner details and replaces this wrapper's helper list with the inner one, which validation
 * later passes to ModuleHelperTPT.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PingPhase
{    
    public class TD_8_1_3_TEST_PRX_CPX_PNG_SXF_RST_002 : iTestCase, iUpdateTestcaseReflection
    {
        private QI_Development.QITestCasesV_133.BPP_MPP.PingPhase.
            TD_8_1_3_TEST_PRX_CPX_PNG_SXF_RST_002
            reflectionTestObj;

        /// <summary>
        /// Stays null until the caller assigns it; ExecuteTestcase forwards whatever is here.
        /// </summary>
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
        public TD_8_1_3_TEST_PRX_CPX_PNG_SXF_RST_002()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PingPhase.
                TD_8_1_3_TEST_PRX_CPX_PNG_SXF_RST_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Raised as a side effect of construction; the flag lives on a static helper, not on
            // this instance.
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
            // After this line the wrapper holds the list the inner object returns, no longer the
            // one made in the constructor.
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
            // Sync step ahead of the inner ValidateTest, handing over the details, the inner
            // object and the helper list.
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
