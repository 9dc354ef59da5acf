/*
 * Delegates a power transfer test case to its QITestCasesV_133 namesake, which the constructor
 * creates together with the tester communication settings. The constructor also sets the
 * phase-check flag and the multiple-condition flag on static helpers, which are visible to
 * everything that runs later. Calls must come in order: assign testCase, then ExecuteTestcase,
 * which runs the delegate and stores the validation list it reports, then ValidateTest.
 * ValidateTest hands details, delegate and list to ModuleHelperTPT and then lets the delegate
 * validate.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_12_PRX_CPX_POW_S11_DSR : iTestCase, iUpdateTestcaseReflection
    {
        #region Declaration
        WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_12_PRX_CPX_POW_S11_DSR reflectionTestObj;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        #endregion

        #region Variable
        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_12_PRX_CPX_POW_S11_DSR()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_12_PRX_CPX_POW_S11_DSR();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            MPP_Helper.isMultipleCondition = true;
        }
        #endregion

        #region Methods
        public bool ExecuteTestcase()
        {
            bool bTestExecute = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this assignment the wrapper no longer holds the list made in the constructor.
            // It holds whatever the delegate's qIvalidationhelpers returned, which may be null if
            // the delegate reports none.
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
            // Gives the helper the incoming group messages, this wrapper's list and the delegate's
            // current list in one call, so both sides can be brought in line.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
        #endregion
    }

}
