/*
 * Provides an internal iTestCase wrapper around the QITestCasesV_133 test class of the same name.
 * Data flows from testObj into the inner object when ExecuteTestcase runs. The inner object's
 * validation helpers then come back into _qivalidation. ValidateTest sends details, the inner
 * object and helpers through ModuleHelperTPT, then calls the inner validation. Calling
 * ExecuteTestcase first means the helper receives the run's list rather than the empty one made at
 * construction.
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
    /// The class has no access modifier, so it is internal to its assembly.
    /// </summary>
    class TD_8_4_40_PRX_CPX_RNG_S07_GLP_001 : iTestCase, iUpdateTestcaseReflection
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
        /// Created once in the constructor and shared by all the forwarding methods.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_40_PRX_CPX_RNG_S07_GLP_001 reflectionTestObj;
        public TD_8_4_40_PRX_CPX_RNG_S07_GLP_001()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_40_PRX_CPX_RNG_S07_GLP_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This flag is reached through ModuleHelperTPT, so setting it affects more than this
            // instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool testExecutionStatus = false;


            // Copies the details down before the inner run. If testCase was not set, null is
            // passed on.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // The inner object's list becomes this wrapper's list, replacing the one from the
            // constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;

        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // The helper must run before the inner validation, because that order gives it the
            // details and current list first.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();

            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Sends the grouped messages and both helper lists to ModuleHelperTPT.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
