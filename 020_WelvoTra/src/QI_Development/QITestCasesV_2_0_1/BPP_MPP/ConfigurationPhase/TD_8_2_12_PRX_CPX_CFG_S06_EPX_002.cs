using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using static WelvoTra.QI_TesterCommCfg;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConfigurationPhase
{
    /// <summary>
    /// Wraps the same-named V_133 configuration-phase test for the V_2_0_1 suite. Construction
    /// creates the inner test and raises the global configPhaseCheck flag. ExecuteTestcase gives
    /// the inner test the current TestCaseDetails, runs it and keeps its captured helper list.
    /// ValidateTest hands details and list back through ModuleHelperTPT, then runs the inner
    /// validation. The two calls only make sense in that order.
    /// </summary>
    public class TD_8_2_12_PRX_CPX_CFG_S06_EPX_002 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Inner test that performs capture and checks; every public method forwards to it.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_12_PRX_CPX_CFG_S06_EPX_002 reflectionTestObj = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_12_PRX_CPX_CFG_S06_EPX_002()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_12_PRX_CPX_CFG_S06_EPX_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Shared static state, left set for later tests as well.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this line the wrapper's helpers are whatever the inner run produced, not the
            // empty list from the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }

        /// <summary>
        /// Validate the test result
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            // Result is false regardless of what the inner check decided.
            return retValue;
        }

        /// <summary>
        /// Gives grouped messages, this list and the inner list to one ModuleHelperTPT call.
        /// </summary>
        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, this._qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
