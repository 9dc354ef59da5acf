/*
 * Wraps the same-named test case from the QITestCasesV_133 namespace and forwards every call to
 * that inner object, which the constructor creates. ExecuteTestcase hands the current
 * TestCaseDetails to the inner object, runs it, then adopts the inner object's validation-helper
 * list as its own. ValidateTest pushes that state back through ModuleHelperTPT before delegating
 * validation. updateValidationHelper merges group messages into both lists. Creating an instance
 * also raises the shared ping phase-check flag.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using ElteNor;
using WelvoTra.QI_Development.QITestCasesV_133.EPP.Pre_PowerTransferPhase;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.Pre_PowerTransferPhase
{
    public class TD_10_1_1_MP_RX_FOD_REQFODSTATUS_TC2 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Inner instance that receives every execution and validation call from this wrapper.
        /// </summary>
        WelvoTra.QI_Development.QITestCasesV_133.EPP.Pre_PowerTransferPhase.TD_10_1_1_MP_RX_FOD_REQFODSTATUS_TC2 reflectionTestObj;

        #region PROPERTIES AND DEPENDANCIES
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        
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
        public TD_10_1_1_MP_RX_FOD_REQFODSTATUS_TC2()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.Pre_PowerTransferPhase.TD_10_1_1_MP_RX_FOD_REQFODSTATUS_TC2();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

            // Sets a flag on ModuleHelperTPT state that is reached through the type name, so it is
            // raised as soon as the engine instantiates this class, before execution.
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }
        #endregion

        //Define Message,dataset,LKT,HSK,LIM,Tables etc here 
        #region TEST EXECUTION
        /// <summary>
        /// 1. Pre-Test: Verify reports captured by TPT in API log
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _testResult = false;
            // Must happen before ExecuteTestcase so the inner object runs against this run's
            // TestCaseDetails rather than a null test case.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the inner list so the engine, which reads qIvalidationhelpers after
            // execution, sees the messages the inner run captured.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return _testResult;
        }

        /// <summary>
        /// Validation to be done in validate test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool _testResult = false;
            // The engine may add entries to this list after execution, so the test case and list
            // are synced back to the inner object before its ValidateTest runs.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return _testResult;
        }
        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
        #endregion
    }
}
