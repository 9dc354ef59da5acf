/*
 * Runs a negotiation phase case by forwarding to the same-named class under QITestCasesV_133.
 * testCase has to be assigned before ExecuteTestcase, which copies it into the inner object and
 * takes over the inner helper list. ValidateTest should follow, since it gives that list to
 * ModuleHelperTPT ahead of the inner validation.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.NegotiationPhase
{
    public class TD_8_3_6_TEST_PRX_CPX_NEG_S07_FOD_003 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Built in the constructor and kept for every later call.
        /// </summary>
        private QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
            TD_8_3_6_TEST_PRX_CPX_NEG_S07_FOD_003
            reflectionTestObj;

        /// <summary>
        /// Null until set by the caller.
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
        public TD_8_3_6_TEST_PRX_CPX_NEG_S07_FOD_003()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
                TD_8_3_6_TEST_PRX_CPX_NEG_S07_FOD_003();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static phase flag; constructing this wrapper is enough to raise it.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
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
            // The wrapper's own list is replaced here, and entries in a list assigned earlier
            // through the setter are not carried over.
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
            // Passes the details, the inner object and the current list before the inner check
            // runs.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            //Call Validate()
            reflectionTestObj.ValidateTest();
            return TestResult;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Messages plus both helper lists, wrapper list first.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
