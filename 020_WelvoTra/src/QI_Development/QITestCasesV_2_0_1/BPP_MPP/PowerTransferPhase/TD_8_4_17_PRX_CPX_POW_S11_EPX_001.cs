/*
 * Forwards a power transfer test case to the same-named class in QITestCasesV_133 and reflects its
 * validation results. The constructor builds the delegate, gets tester communication settings,
 * starts an empty list and turns on the static phase-check flag. ExecuteTestcase copies testCase
 * into the delegate, runs it and replaces the local list with the delegate's. ValidateTest
 * requires that list: it passes details, delegate and list to ModuleHelperTPT and then runs the
 * delegate's validation. updateValidationHelper relays group messages to both lists via the
 * helper.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_17_PRX_CPX_POW_S11_EPX_001 : iTestCase, iUpdateTestcaseReflection
    {
        #region Declaration
        WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_17_PRX_CPX_POW_S11_EPX_001 reflectionTestObj;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        #endregion

        #region Variable
        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        public TD_8_4_17_PRX_CPX_POW_S11_EPX_001()
        {           
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_17_PRX_CPX_POW_S11_EPX_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts with an empty list rather than null, so the properties and helper calls have
            // a list before ExecuteTestcase supplies the delegate's.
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
            // The delegate's validation runs last, after ModuleHelperTPT has been given the
            // details and the execution results.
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
