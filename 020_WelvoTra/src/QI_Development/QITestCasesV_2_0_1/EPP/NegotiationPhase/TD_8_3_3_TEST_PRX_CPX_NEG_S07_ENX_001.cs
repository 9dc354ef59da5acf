/*
 * Passes a negotiation phase case through to an inner QITestCasesV_133 instance of the same name.
 * The run order matters: testCase first, then ExecuteTestcase, then ValidateTest. ExecuteTestcase
 * feeds the inner object and adopts its helper list. ValidateTest hands that list, the details and
 * the inner object to ModuleHelperTPT before the inner validation.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.NegotiationPhase
{
    public class TD_8_3_3_TEST_PRX_CPX_NEG_S07_ENX_001 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Created once in the constructor; each public method below uses it.
        /// </summary>
        private QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
            TD_8_3_3_TEST_PRX_CPX_NEG_S07_ENX_001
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
        public TD_8_3_3_TEST_PRX_CPX_NEG_S07_ENX_001()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
                TD_8_3_3_TEST_PRX_CPX_NEG_S07_ENX_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static negotiation phase flag, set as soon as this object exists.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        /// <summary>
        /// Function to execute the test.
        /// </summary>
        /// <returns>Always returns false.</returns>
        public bool ExecuteTestcase()
        {
            bool boolCheck = false;

            // With testCase unset, this forwards null.
            reflectionTestObj.testCase = testObj;

            //Call the Execute()
            reflectionTestObj.ExecuteTestcase();
            // From here on the wrapper's list is the inner one, not the constructor's empty list.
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
            // Sync with ModuleHelperTPT happens before, not after, the inner ValidateTest.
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
