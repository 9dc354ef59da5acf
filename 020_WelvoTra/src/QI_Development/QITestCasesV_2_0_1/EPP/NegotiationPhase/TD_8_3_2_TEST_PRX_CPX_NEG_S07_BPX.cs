/*
 * Wraps a negotiation phase case, forwarding each step to the same-named QITestCasesV_133 object.
 * Besides the negotiation phase flag, the constructor sets MPP_Helper.isMultipleCondition, so two
 * static settings change when this class is created. The caller sets testCase, then runs
 * ExecuteTestcase to push the details in and pull the inner helper list out, and then runs
 * ValidateTest.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.NegotiationPhase
{
    class TD_8_3_2_TEST_PRX_CPX_NEG_S07_BPX : iTestCase, iUpdateTestcaseReflection
    {
        private QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_2_TEST_PRX_CPX_NEG_S07_BPX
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
        public TD_8_3_2_TEST_PRX_CPX_NEG_S07_BPX()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
                TD_8_3_2_TEST_PRX_CPX_NEG_S07_BPX();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Negotiation variant of the static phase flag; it remains set after construction.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            // A second static flag on another helper; like the phase flag, nothing in this class
            // turns it back off.
            MPP_Helper.isMultipleCondition = true;//multiple condition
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
            // Replaces the empty list from the constructor with the inner object's list; the inner
            // bool result is not read.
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
            // Group messages and both helper lists go to ModuleHelperTPT, wrapper list first and
            // inner list second.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
