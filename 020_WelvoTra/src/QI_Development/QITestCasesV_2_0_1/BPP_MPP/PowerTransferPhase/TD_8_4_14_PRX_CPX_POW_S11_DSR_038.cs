/*
 * Runs one power transfer test case through the same-named class in the QITestCasesV_133
 * namespace. The constructor prepares the delegate, the tester communication settings, an empty
 * validation list and the static phase-check flag. ExecuteTestcase copies the assigned details
 * into the delegate, runs it and takes over the validation list it exposes. ValidateTest depends
 * on that step: it passes details, delegate and list to ModuleHelperTPT and afterwards runs the
 * delegate's validation. updateValidationHelper routes group messages to both lists through the
 * same helper.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_14_PRX_CPX_POW_S11_DSR_038 : iTestCase, iUpdateTestcaseReflection
    {
        #region Declaration
        WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_038 reflectionTestObj;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        #endregion

        #region Variable
        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_14_PRX_CPX_POW_S11_DSR_038()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_038();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static state: setting it here affects every test case that checks it afterwards, not
            // only this one.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        #region Methods
        public bool ExecuteTestcase()
        {
            bool bTestExecute = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bTestExecute;
        }
        public bool ValidateTest()
        {
            bool bTestValid = false;
            // Called before the delegate's own validation, so the helper sees the execution
            // results in their unvalidated state.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return bTestValid;
        }
        #endregion

        #region Properties
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
        #endregion
    }

}
