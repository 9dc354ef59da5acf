/*
 * Runs the QITestCasesV_133 test case of the same name through this class, which acts as the
 * iTestCase entry point. The constructor builds the inner test, fetches the tester communication
 * configuration and sets a shared phase check flag. ExecuteTestcase must follow setting testCase,
 * because it copies testObj into the inner test before running it. It then takes the inner test's
 * validation helpers. ValidateTest passes details, the inner test and helpers through
 * ModuleHelperTPT before inner validation.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;
namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_36_PRX_CPX_POW_S14_RNG_001:iTestCase,iUpdateTestcaseReflection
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
        /// The inner test that every call is forwarded to, created once and kept with this
        /// instance.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_36_PRX_CPX_POW_S14_RNG_001 reflectionTestObj;
        public TD_8_4_36_PRX_CPX_POW_S14_RNG_001()
        {
            // Built first so that it exists before any method on this wrapper can forward to it.
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_36_PRX_CPX_POW_S14_RNG_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Shared flag set through the ModuleHelperTPT type each time a wrapper is constructed.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {

            bool testExecutionStatus = false;


            // The inner run needs the details, so they are copied across first. A null testObj is
            // passed through as null.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // From here on, qIvalidationhelpers returns whatever list the inner test exposes,
            // which replaces the empty list created in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;

        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // Called ahead of the inner ValidateTest so that the helper has handed over the
            // details and current list first.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();

            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Passes grpMsgs with both helper lists to ModuleHelperTPT.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
