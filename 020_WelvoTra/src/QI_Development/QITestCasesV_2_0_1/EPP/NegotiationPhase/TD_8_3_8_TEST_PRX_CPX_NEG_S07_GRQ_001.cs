/*
 * Forwards a negotiation phase case to the same-named inner class under QITestCasesV_133. The
 * constructor sets a static phase flag and creates an empty helper list. ExecuteTestcase pushes
 * testCase inward and takes the inner helper list. ValidateTest gives ModuleHelperTPT the details,
 * inner object and list before the inner validation, so the calls belong in that order.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.NegotiationPhase
{
    public class TD_8_3_8_TEST_PRX_CPX_NEG_S07_GRQ_001 : iTestCase, iUpdateTestcaseReflection
    {
        private QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
            TD_8_3_8_TEST_PRX_CPX_NEG_S07_GRQ_001
            reflectionTestObj;

        /// <summary>
        /// Stored only here and read when ExecuteTestcase runs.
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
        public TD_8_3_8_TEST_PRX_CPX_NEG_S07_GRQ_001()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.EPP.NegotiationPhase.
                TD_8_3_8_TEST_PRX_CPX_NEG_S07_GRQ_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Shared static flag: set by construction and not cleared by this class.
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
            // The inner run's bool is not read; its helper list replaces the empty one.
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
            // Called first so ModuleHelperTPT receives the current list before the inner
            // validation.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            //Call Validate()
            reflectionTestObj.ValidateTest();
            return TestResult;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Both lists go with the messages, wrapper list first.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
