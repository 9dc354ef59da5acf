/*
 * Forwards one power transfer test case to the QITestCasesV_133 class of the same name, exposing
 * it as an iTestCase in this namespace. The constructor prepares the inner object, tester
 * communication configuration and a shared phase check flag. Execution pushes testObj into the
 * inner object, runs it and adopts its helper list. Validation calls ModuleHelperTPT with the
 * details, the inner object and that list, then validates the inner object.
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
    /// Declared without an access modifier, so the class is internal.
    /// </summary>
    class TD_8_4_41_PRX_CPX_RNG_S07_TCE_001 : iTestCase, iUpdateTestcaseReflection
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
        /// The inner test that receives every call, kept for the life of this wrapper.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_41_PRX_CPX_RNG_S07_TCE_001 reflectionTestObj;
        public TD_8_4_41_PRX_CPX_RNG_S07_TCE_001()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_41_PRX_CPX_RNG_S07_TCE_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // A shared flag set through the ModuleHelperTPT type. Every constructor call leaves it
            // true.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool testExecutionStatus = false;


            // The details must reach the inner object before it runs, and this is the only place
            // here that hands testObj across.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // Replaces the empty constructor list with the inner object's list, so both now report
            // the same helpers.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;

        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // Runs first so the helper gets the details and current list before the inner
            // validation.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Passes grpMsgs with this list and the inner object's list to ModuleHelperTPT.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
