/*
 * Delegates this negotiation phase case to an inner QITestCasesV_133 object of the same name.
 * Calls are meant to run as testCase, then ExecuteTestcase, then ValidateTest. The run feeds the
 * details inward and adopts the inner helper list. Validation hands that list, the details and the
 * inner object to ModuleHelperTPT before the inner check.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.NegotiationPhase
{
    public class TD_8_3_9_TEST_PRX_CPX_NEG_S07_REP_001 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Created once per wrapper and reused.
        /// </summary>
        private QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
            TD_8_3_9_TEST_PRX_CPX_NEG_S07_REP_001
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
        public TD_8_3_9_TEST_PRX_CPX_NEG_S07_REP_001()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
                TD_8_3_9_TEST_PRX_CPX_NEG_S07_REP_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static negotiation flag, raised as soon as this wrapper is created.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        /// <summary>
        /// Function to execute the test.
        /// </summary>
        /// <returns>Always returns false.</returns>
        public bool ExecuteTestcase()
        {
            bool boolCheck = false;

            // Whatever testCase holds, null included, goes to the inner object.
            reflectionTestObj.testCase = testObj;

            //Call the Execute()
            reflectionTestObj.ExecuteTestcase();
            // Switches from the constructor's empty list to the inner one; the inner bool result
            // is not used.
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
            // If ExecuteTestcase has not run yet, this passes the constructor's empty list.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            //Call Validate()
            reflectionTestObj.ValidateTest();
            return TestResult;
        }

public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Passes the messages with this wrapper's list and the inner list, in that order.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
