/*
 * Acts as a thin front for the same-named power transfer test in QITestCasesV_133, which carries
 * out the actual work. Building the wrapper creates that delegate, obtains the tester
 * communication settings and sets a static phase-check flag shared with other test code. A caller
 * assigns testCase, runs ExecuteTestcase to push the details to the delegate and collect its
 * validation list, and then calls ValidateTest. ValidateTest passes all three to ModuleHelperTPT
 * ahead of the delegate's own check.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_14_PRX_CPX_POW_S11_DSR_036 : iTestCase, iUpdateTestcaseReflection
    {
        #region Declaration
        WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_036 reflectionTestObj;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        #endregion

        #region Variable
        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_14_PRX_CPX_POW_S11_DSR_036()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_036();
            // The false argument is passed as is to the factory. What it selects is decided inside
            // QI_TesterCommCfg.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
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
            // Uses the list taken from the delegate in ExecuteTestcase. If ExecuteTestcase has not
            // run yet, this is still the empty list created in the constructor.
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
