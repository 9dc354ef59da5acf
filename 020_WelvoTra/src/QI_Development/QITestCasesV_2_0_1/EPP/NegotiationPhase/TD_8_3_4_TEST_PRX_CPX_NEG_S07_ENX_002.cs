/*
 * Forwards this negotiation phase case to the matching inner class in QITestCasesV_133.
 * Construction builds the inner object, an empty helper list and a tester config, and raises a
 * static phase flag. ExecuteTestcase then replaces that list with the inner one, which
 * ValidateTest and updateValidationHelper pass to ModuleHelperTPT.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.NegotiationPhase
{
    public class TD_8_3_4_TEST_PRX_CPX_NEG_S07_ENX_002 : iTestCase, iUpdateTestcaseReflection
    {
        private QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
            TD_8_3_4_TEST_PRX_CPX_NEG_S07_ENX_002
            reflectionTestObj;

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// A list assigned here is overwritten on the next ExecuteTestcase.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        //Constructor
        public TD_8_3_4_TEST_PRX_CPX_NEG_S07_ENX_002()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
                TD_8_3_4_TEST_PRX_CPX_NEG_S07_ENX_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Raising the flag on a static object means construction alone changes shared state.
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
            // Only the helper list is taken back; the inner bool result is dropped.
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
            // If ExecuteTestcase has not run yet, this passes the empty list from the constructor.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            //Call Validate()
            reflectionTestObj.ValidateTest();
            return TestResult;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Both this wrapper's list and the inner list go along with the group messages.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
