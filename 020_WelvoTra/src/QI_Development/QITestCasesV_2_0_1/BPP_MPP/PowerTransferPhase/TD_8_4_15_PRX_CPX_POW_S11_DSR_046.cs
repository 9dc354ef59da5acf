/*
 * Forwards a power transfer phase case to the matching class under QITestCasesV_133, and the
 * constructor raises the shared power transfer flag. Each ExecuteTestcase sends testCase to the
 * inner object and adopts its helper list. ValidateTest first passes the details, inner object and
 * list to ModuleHelperTPT, then lets the inner object validate. Neither public run reports the
 * inner result.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{    
    public class TD_8_4_15_PRX_CPX_POW_S11_DSR_046 : iTestCase , iUpdateTestcaseReflection
    {
       /// <summary>
       /// Inner test object created once per wrapper; every forwarded call goes to this instance.
       /// </summary>
       private QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.
            TD_8_4_15_PRX_CPX_POW_S11_DSR_046 reflectionTestObj;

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
        public TD_8_4_15_PRX_CPX_POW_S11_DSR_046()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.
                TD_8_4_15_PRX_CPX_POW_S11_DSR_046();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // pTPhaseCheck is set here rather than pingPhaseCheck or negPhaseCheck, and it stays
            // set after this object is built.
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
            // Takes the inner object's list, so later validation works on the inner list rather
            // than the constructor's empty one.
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
            // Passes the messages with both lists, with this wrapper's list placed before the
            // inner one.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
