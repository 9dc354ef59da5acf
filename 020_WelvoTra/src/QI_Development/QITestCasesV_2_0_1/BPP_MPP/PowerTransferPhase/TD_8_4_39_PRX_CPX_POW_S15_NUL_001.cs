/*
 * Acts as an internal wrapper that runs the QITestCasesV_133 test class of the same name. The
 * constructor sets up the inner object, a tester communication configuration and a shared phase
 * check flag. ExecuteTestcase copies testObj into the inner object, runs it and then uses the
 * inner validation helper list as its own. ValidateTest gives ModuleHelperTPT the details, the
 * inner object and that list before calling the inner validation.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// With no access modifier, this class is internal, so only code in the same assembly can name
    /// it directly.
    /// </summary>
    class TD_8_4_39_PRX_CPX_POW_S15_NUL_001 : iTestCase, iUpdateTestcaseReflection
    {
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// The delegate target, kept from construction onward.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_39_PRX_CPX_POW_S15_NUL_001 reflectionTestObj;
        public TD_8_4_39_PRX_CPX_POW_S15_NUL_001()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_39_PRX_CPX_POW_S15_NUL_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This sets a shared flag through ModuleHelperTPT, so the value is the same for all
            // instances.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool testExecutionStatus = false;


            // The inner test runs with the details set here, so testCase should be assigned before
            // calling ExecuteTestcase.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // Takes over the list returned by the inner getter. The empty list from the
            // constructor is then no longer referenced by this wrapper.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;

        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // The helper gets the details and the current list before the inner ValidateTest uses
            // them.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();

            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Passes grpMsgs along with both helper lists to ModuleHelperTPT.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
