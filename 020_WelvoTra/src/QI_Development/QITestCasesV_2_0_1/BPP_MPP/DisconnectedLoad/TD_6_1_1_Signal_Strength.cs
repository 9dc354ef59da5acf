/*
 * Wraps the same-named V_133 disconnected-load test for the V_2_0_1 suite. The constructor creates
 * the inner test and sets the shared pingPhaseCheck flag rather than the configuration or
 * power-transfer ones. ExecuteTestcase passes the current TestCaseDetails in, runs the inner test
 * and takes its helper list. ValidateTest pushes details and list back through ModuleHelperTPT,
 * then validates inside the inner object.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using static WelvoTra.QI_TesterCommCfg;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.DisconnectedLoad
{
    public class TD_6_1_1_Signal_Strength : iTestCase,iUpdateTestcaseReflection
    {
        /// <summary>
        /// Inner test with all capture and checking logic.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.DisconnectedLoad.TD_6_1_1_Signal_Strength reflectionTestObj = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_6_1_1_Signal_Strength()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.DisconnectedLoad.TD_6_1_1_Signal_Strength();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static flag; it stays set for tests run after this one.
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the inner run's helpers in place of the empty constructor list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }

        /// <summary>
        /// Validate the test result
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            // Copies outer details and helpers into the inner object so its validation uses
            // current state.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            // Always false; the inner result is not passed on.
            return retValue;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, this._qivalidation, reflectionTestObj.qIvalidationhelpers);            
        }
    }
}
