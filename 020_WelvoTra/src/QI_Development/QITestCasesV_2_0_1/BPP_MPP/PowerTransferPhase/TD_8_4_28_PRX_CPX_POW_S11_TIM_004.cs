/*
 * Runs this power transfer test case through the same-named class in the QITestCasesV_133
 * namespace. The constructor creates the delegate, fetches the tester communication settings,
 * prepares an empty validation list and sets the static phase-check flag read elsewhere. A caller
 * sets testCase, then calls ExecuteTestcase, which hands the details over, runs the delegate and
 * adopts its validation list. It then calls ValidateTest, which passes details, delegate and list
 * to ModuleHelperTPT before the delegate validates. updateValidationHelper relays group messages
 * through the same helper.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_28_PRX_CPX_POW_S11_TIM_004 : iTestCase, iUpdateTestcaseReflection
    {
        #region Declaration
        WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_28_PRX_CPX_POW_S11_TIM_004 reflectionTestObj;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        #endregion

        #region Variable
        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_28_PRX_CPX_POW_S11_TIM_004()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_28_PRX_CPX_POW_S11_TIM_004();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        #region Methods
        public bool ExecuteTestcase()
        {
            bool bTestExecute = false;
            // The delegate keeps its own reference to the details from here on. Reassigning
            // testCase later does not reach it until the next execution.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bTestExecute;
        }
        public bool ValidateTest()
        {
            bool bTestValid = false;
            // ModuleHelperTPT receives the details, the delegate and the list collected during
            // execution before the delegate's ValidateTest reads them.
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
