/*
 * Wraps the same-named V_133 connected-load test for the V_2_0_1 suite. Unlike the
 * configuration-phase wrappers, the constructor sets the shared pTPhaseCheck flag. ExecuteTestcase
 * passes the current TestCaseDetails to the inner test, runs it and adopts its helper list.
 * ValidateTest then pushes details and list back through ModuleHelperTPT before the inner
 * validation, so it needs ExecuteTestcase to have run.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using static WelvoTra.QI_TesterCommCfg;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConnectedLoad
{
    public class TD_6_2_1_Guaranteed_power : iTestCase,iUpdateTestcaseReflection
    {
        /// <summary>
        /// Inner test holding all capture and validation logic.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.ConnectedLoad.TD_6_2_1_Guaranteed_power reflectionTestObj = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_6_2_1_Guaranteed_power()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.ConnectedLoad.TD_6_2_1_Guaranteed_power();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static flag that stays set once this object is constructed.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // From here on the wrapper exposes the inner run's helpers instead of its own empty
            // list.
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
            // Returns false whatever the inner check decided.
            return retValue;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, this._qivalidation, this.reflectionTestObj.qIvalidationhelpers);
        }
    }
}
