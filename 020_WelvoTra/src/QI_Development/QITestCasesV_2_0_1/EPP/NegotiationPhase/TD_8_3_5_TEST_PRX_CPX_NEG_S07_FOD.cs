/*
 * Delegates a negotiation phase case to an inner QITestCasesV_133 object of the same name. On
 * construction it raises two static settings: the negotiation phase flag and
 * MPP_Helper.isMultipleCondition. ExecuteTestcase sends testCase inward and brings the inner
 * helper list back. ValidateTest passes the details, inner object and list to ModuleHelperTPT
 * before the inner validation.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.NegotiationPhase
{
    public class TD_8_3_5_TEST_PRX_CPX_NEG_S07_FOD : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// One inner instance for the wrapper's lifetime.
        /// </summary>
        private QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
            TD_8_3_5_TEST_PRX_CPX_NEG_S07_FOD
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
        public TD_8_3_5_TEST_PRX_CPX_NEG_S07_FOD()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
                TD_8_3_5_TEST_PRX_CPX_NEG_S07_FOD();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Set on construction and never cleared in this class.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            // Also static, so it stays true for later code after this wrapper is created; nothing
            // here resets it.
            MPP_Helper.isMultipleCondition = true;//multiple condition
        }

        /// <summary>
        /// Function to execute the test.
        /// </summary>
        /// <returns>Always returns false.</returns>
        public bool ExecuteTestcase()
        {
            bool boolCheck = false;

            // The inner object receives whatever testCase holds, null included.
            reflectionTestObj.testCase = testObj;

            //Call the Execute()
            reflectionTestObj.ExecuteTestcase();
            // Adopts the inner list; the inner bool result is not used.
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
            // ModuleHelperTPT gets the incoming messages, this wrapper's list and the inner
            // object's list, in that order.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
