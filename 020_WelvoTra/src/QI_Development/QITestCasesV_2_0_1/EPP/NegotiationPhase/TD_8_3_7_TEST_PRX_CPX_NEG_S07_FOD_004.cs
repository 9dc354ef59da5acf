/*
 * Hands this negotiation phase case to an inner instance of the matching QITestCasesV_133 class.
 * The wrapper keeps the case details, a helper list and a tester config. The list starts empty and
 * becomes the inner list after ExecuteTestcase, so ValidateTest and updateValidationHelper depend
 * on that run having happened.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.NegotiationPhase
{
    public class TD_8_3_7_TEST_PRX_CPX_NEG_S07_FOD_004 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Single inner object reused across calls.
        /// </summary>
        private QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
            TD_8_3_7_TEST_PRX_CPX_NEG_S07_FOD_004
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
        public TD_8_3_7_TEST_PRX_CPX_NEG_S07_FOD_004()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
                TD_8_3_7_TEST_PRX_CPX_NEG_S07_FOD_004();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static negotiation flag raised on construction; nothing here clears it.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        /// <summary>
        /// Function to execute the test.
        /// </summary>
        /// <returns>Always returns false.</returns>
        public bool ExecuteTestcase()
        {
            bool boolCheck = false;

            // Copies the caller's details into the inner object before it runs; the inner object
            // gets null if testCase was not set.
            reflectionTestObj.testCase = testObj;

            //Call the Execute()
            reflectionTestObj.ExecuteTestcase();
            // The inner bool result is ignored; only the helper list comes back.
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
            // Runs ahead of the inner ValidateTest, passing the details, the inner object and the
            // helper list.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            //Call Validate()
            reflectionTestObj.ValidateTest();
            return TestResult;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Group messages travel with both lists: this wrapper's first, then the inner
            // object's.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
