/*
 * Passes a power transfer test case through to the same-named class in QITestCasesV_133.
 * Construction sets up the delegate, the tester communication settings and an empty validation
 * list, and it raises the phase-check flag held statically in ModuleHelperTPT. The caller first
 * assigns testCase, then runs ExecuteTestcase, which hands the details over, runs the delegate and
 * stores its validation list. It then calls ValidateTest, which gives ModuleHelperTPT the details,
 * delegate and list before the delegate performs its own validation.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_14_PRX_CPX_POW_S11_DSR_040 : iTestCase, iUpdateTestcaseReflection
    {
        #region Declaration
        WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_040 reflectionTestObj;
        /// <summary>
        /// Stores the details locally only. The delegate receives them when ExecuteTestcase runs,
        /// and ModuleHelperTPT receives them in ValidateTest.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        #endregion

        #region Variable
        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_14_PRX_CPX_POW_S11_DSR_040()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_040();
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
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return bTestValid;
        }
        #endregion

        #region Properties
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Combines three lists in one helper call: the incoming group messages, the wrapper's
            // list and the delegate's list as read at this moment.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
        #endregion
    }
}
