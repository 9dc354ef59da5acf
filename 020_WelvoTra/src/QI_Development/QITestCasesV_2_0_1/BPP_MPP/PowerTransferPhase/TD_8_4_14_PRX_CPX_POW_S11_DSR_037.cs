/*
 * Forwards a power transfer test case to its QITestCasesV_133 namesake and keeps a reference to
 * the validation list that object produces. The constructor creates the delegate, loads the tester
 * communication settings and turns on the static phase-check flag in ModuleHelperTPT.
 * ExecuteTestcase must come after testCase is assigned and before ValidateTest. It forwards the
 * details, runs the delegate and stores the delegate's list, which ValidateTest then gives to
 * ModuleHelperTPT together with the details and delegate before the delegate validates.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_14_PRX_CPX_POW_S11_DSR_037 : iTestCase, iUpdateTestcaseReflection
    {
        #region Declaration
        WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_037 reflectionTestObj;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        #endregion

        #region Variable
        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_14_PRX_CPX_POW_S11_DSR_037()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_14_PRX_CPX_POW_S11_DSR_037();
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
        /// <summary>
        /// The setter replaces the list outright, but the next ExecuteTestcase overwrites it again
        /// with the delegate's list.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // The wrapper's list and the delegate's list are passed separately, because after
            // ExecuteTestcase they are whatever references each side holds at call time.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
        #endregion
    }

}
