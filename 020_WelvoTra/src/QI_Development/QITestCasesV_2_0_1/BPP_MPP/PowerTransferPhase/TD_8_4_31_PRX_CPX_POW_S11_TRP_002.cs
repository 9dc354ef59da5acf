/*
 * Runs a power transfer test case by handing the work to an inner object with the same class name
 * from the QITestCasesV_133 namespace. The caller sets testCase, then calls ExecuteTestcase. That
 * copies the details into the inner object, runs it and takes over its validation helper list.
 * ValidateTest first passes the details, the inner object and that list to ModuleHelperTPT, then
 * lets the inner object validate.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;


namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_31_PRX_CPX_POW_S11_TRP_002: iTestCase,iUpdateTestcaseReflection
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
        /// The inner object that does the testing. The constructor creates it once, so every run on
        /// this instance reuses the same one.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_31_PRX_CPX_POW_S11_TRP_002 reflectionTestObj;

        public TD_8_4_31_PRX_CPX_POW_S11_TRP_002()
        {
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_31_PRX_CPX_POW_S11_TRP_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This flag is reached through the ModuleHelperTPT type, not through this instance, so
            // each construction sets shared state.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool testExecutionStatus = false;
           
            
            // This must happen before the inner ExecuteTestcase so the inner object runs with the
            // caller's details. It is the only place here that hands testObj across.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // The list made in the constructor is replaced here by whatever the inner object's
            // qIvalidationhelpers returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;
        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // The helper runs before the inner ValidateTest, so validation sees the current
            // details and list.
            ModuleHelperTPT.updateRefObjInMainCs(testObj,reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Hands over the grouped messages together with this object's list and the inner
            // object's list.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
