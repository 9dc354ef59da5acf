/*
 * Forwards a power transfer test case to the QITestCasesV_133 class of the same name, so it can
 * run as an iTestCase here. The wrapper keeps the test details and a helper list, and passes them
 * between itself and the inner object. Running sets the inner testCase, executes and adopts the
 * inner helpers. Validating first calls ModuleHelperTPT with details, inner object and helpers,
 * then validates the inner object. The constructor also sets a shared phase check flag.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_38_PRX_CPX_POW_S14_CAP_001 : iTestCase, iUpdateTestcaseReflection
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
        /// The single inner test, built in the constructor. Both execution and validation act on
        /// this same object.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_38_PRX_CPX_POW_S14_CAP_001 reflectionTestObj;
        public TD_8_4_38_PRX_CPX_POW_S14_CAP_001()
        {
            // Created before anything else so that the forwarding methods always have a target.
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_38_PRX_CPX_POW_S14_CAP_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This flag is set on a shared object reached through ModuleHelperTPT, so any instance
            // of this class sets it to true.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool testExecutionStatus = false;


            // Must come before the inner ExecuteTestcase, or the inner run would not receive the
            // details set on this wrapper.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            
            // Once the run finishes, the qIvalidationhelpers property reports the inner object's
            // list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;
            
        }

        public bool ValidateTest()
        {   
            bool validateStatus = false;
             // Runs before inner validation so the helper gets testObj, the inner object and the
             // current list in that order.
             ModuleHelperTPT.updateRefObjInMainCs(testObj,reflectionTestObj,_qivalidation);

            reflectionTestObj.ValidateTest();
            
            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // The grouped messages and both lists go to ModuleHelperTPT, which handles them.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
