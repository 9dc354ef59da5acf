using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using static WelvoTra.QI_TesterCommCfg;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConfigurationPhase
{
    /// <summary>
    /// Delegates the same-named V_133 configuration-phase test, run under the V_2_0_1 suite. The
    /// constructor builds the inner test and sets the shared configPhaseCheck flag. ExecuteTestcase
    /// passes it the current TestCaseDetails, runs it and takes over its helper list. ValidateTest
    /// then syncs the details and list back through ModuleHelperTPT and lets the inner test judge
    /// the result. Calls must come in that order.
    /// </summary>
    public class TD_8_2_11_PRX_CPX_CFG_S06_EPX_001 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// All test logic lives in this inner instance; the fields below only mirror its inputs and
        /// outputs.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_11_PRX_CPX_CFG_S06_EPX_001 reflectionTestObj = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_11_PRX_CPX_CFG_S06_EPX_001()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_11_PRX_CPX_CFG_S06_EPX_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static flag, so it persists after this object is gone.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // Must be set before the inner run, which has no other source for the test details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            // Always false; the inner method's return value is not read.
            return retValue;

        }




        /// <summary>
        /// Validate the test result
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            // Copies state into the inner object, since a caller may have changed testCase or the
            // helper list after execution.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return retValue;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, this._qivalidation, this.reflectionTestObj.qIvalidationhelpers);
        }
    }
}
