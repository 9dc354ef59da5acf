/*
 * Delegates a power transfer phase case to an inner instance of the same-named QITestCasesV_133
 * class. Its state is the case details, a tester communication config and a helper list. The
 * helper list starts empty and is replaced by the inner list once ExecuteTestcase runs, which is
 * why ValidateTest should come after it.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{    
    public class TD_8_4_27_PRX_CPX_POW_S11_TIM_003 : iTestCase , iUpdateTestcaseReflection
    {
       private QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.
            TD_8_4_27_PRX_CPX_POW_S11_TIM_003 reflectionTestObj;

        /// <summary>
        /// Must be set before ExecuteTestcase, which copies it to the inner object.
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
        public TD_8_4_27_PRX_CPX_POW_S11_TIM_003()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_27_PRX_CPX_POW_S11_TIM_003();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static power transfer flag, raised on construction and not cleared in this class.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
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
            // The bool from the inner run is ignored; only this list is brought back.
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
            // Runs before the inner ValidateTest, with the details, the inner object and the
            // current helper list as arguments.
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
