/*
 * Hands the same-named V_133 configuration-phase test to an inner instance so it runs in the
 * V_2_0_1 suite. The constructor makes the inner test and sets the static configPhaseCheck flag.
 * ExecuteTestcase supplies the current TestCaseDetails, runs the inner test and adopts its helper
 * list. ValidateTest syncs details and list through ModuleHelperTPT before the inner validation.
 * ExecuteTestcase must therefore come first.
 */
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using QiDataResultsModel;
using static WelvoTra.QI_TesterCommCfg;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_1_PRX_CPX_CFG_S02_IDX_001 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Holds the real test; this wrapper keeps no logic of its own.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_1_PRX_CPX_CFG_S02_IDX_001 reflectionTestObj = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_1_PRX_CPX_CFG_S02_IDX_001()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_1_PRX_CPX_CFG_S02_IDX_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Global flag on ModuleHelperTPT; it stays true for tests run afterwards.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the helpers filled during the inner run so validation and regrouping work on
            // captured data.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }


        /// <summary>
        /// Validate the test result
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            // Refreshes the inner object with the outer test details and helper list before it
            // validates.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            // Always false; the inner outcome is not returned here.
            return retValue;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, this._qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
