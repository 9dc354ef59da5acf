/*
 * Runs the same-named V_133 configuration-phase test inside the V_2_0_1 suite by handing every
 * step to an inner instance. The constructor creates that instance and sets global helper flags.
 * ExecuteTestcase runs the inner test and adopts its helper list. ValidateTest pushes the outer
 * details and that list back through ModuleHelperTPT before the inner object validates, so
 * ExecuteTestcase must run first.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using static WelvoTra.QI_TesterCommCfg;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConfigurationPhase
{
    class TD_8_2_10_PRX_CPX_CFG_S06_BPX : iTestCase,iUpdateTestcaseReflection
    {
        /// <summary>
        /// Inner test that does all capture and validation; this class only forwards calls to it.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_10_PRX_CPX_CFG_S06_BPX reflectionTestObj = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_10_PRX_CPX_CFG_S06_BPX()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_10_PRX_CPX_CFG_S06_BPX();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static flags on shared helpers, so they stay set for every test that runs later in
            // the process.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            MPP_Helper.isMultipleCondition = true;
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the empty constructor list with the inner object's helpers, so ValidateTest
            // and updateValidationHelper see what the run captured.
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
            // Returns false whatever the inner validation reports.
            return retValue;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, this._qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
