/*
 * Runs the same-named V_133 configuration-phase test in the V_2_0_1 suite through an inner
 * instance. Construction creates it and sets the shared configPhaseCheck flag. ExecuteTestcase
 * gives it the current TestCaseDetails, runs it and takes its helper list. ValidateTest syncs
 * details and list back through ModuleHelperTPT and lets the inner object validate. The two steps
 * depend on that order.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using static WelvoTra.QI_TesterCommCfg;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_3_PRX_CPX_CFG_S02_IDX_003 : iTestCase,iUpdateTestcaseReflection
    {
        /// <summary>
        /// Real test implementation; every call here is passed on to it.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_3_PRX_CPX_CFG_S02_IDX_003 reflectionTestObj = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_3_PRX_CPX_CFG_S02_IDX_003()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_3_PRX_CPX_CFG_S02_IDX_003();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static flag that remains set for later tests.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Swaps the constructor's empty list for the helpers the inner run filled.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }


        /// <summary>
        /// Validate the test result
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            // The explicit iTestCase cast passes the inner object through its interface type to
            // the helper.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            // False regardless of the inner validation result.
            return retValue;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, this._qivalidation, reflectionTestObj.qIvalidationhelpers);            
        }
    }
}
