/*
 * Delegates this power transfer test case to the matching class under QITestCasesV_133, keeping
 * only the test details and a validation list of its own. When constructed it creates the
 * delegate, fetches tester communication settings and sets the static phase-check flag.
 * ExecuteTestcase sends the details to the delegate, executes it and adopts its validation list.
 * ValidateTest, which relies on that list, first passes details, delegate and list to
 * ModuleHelperTPT and then invokes the delegate's validation. That fixes the order: assign
 * testCase, execute, then validate.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_14_PRX_CPX_POW_S11_DSR_039 : iTestCase, iUpdateTestcaseReflection
    {
        #region Declaration
        /// <summary>
        /// The only object that does the test work. Every method of the wrapper reaches the test
        /// through this field.
        /// </summary>
        WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_039 reflectionTestObj;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        #endregion

        #region Variable
        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_14_PRX_CPX_POW_S11_DSR_039()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_039();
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
            // Takes the delegate's list by reference assignment, so ValidateTest and
            // updateValidationHelper use the results of this run rather than the constructor's
            // empty list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bTestExecute;
        }
        public bool ValidateTest()
        {
            bool bTestValid = false;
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
