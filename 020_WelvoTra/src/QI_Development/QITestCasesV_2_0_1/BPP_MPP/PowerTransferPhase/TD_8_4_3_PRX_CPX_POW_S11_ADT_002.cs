/*
 * Runs a power transfer test case by delegating to the QITestCasesV_133 class with the same name.
 * The caller sets testCase and calls ExecuteTestcase. That copies the details into the inner
 * object, runs it and takes back the inner validation helper list. ValidateTest then calls
 * ModuleHelperTPT with the details, the inner object and that list before the inner object
 * validates. updateValidationHelper passes grouped messages to the same helper type.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_3_PRX_CPX_POW_S11_ADT_002: iTestCase,iUpdateTestcaseReflection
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
        /// Inner test instance that the methods forward to. It is created once in the constructor.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_3_PRX_CPX_POW_S11_ADT_002 reflectionTestObj;

        public TD_8_4_3_PRX_CPX_POW_S11_ADT_002()
        {
            // The inner object is built first, so it exists before any forwarding call can be
            // made.
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_3_PRX_CPX_POW_S11_ADT_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Sets shared state through the ModuleHelperTPT type each time this class is
            // constructed, and nothing here resets it.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool testExecutionStatus = false;
           
            
            // This step comes before the run so the inner object uses the caller's details,
            // including a null value if none was set.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // After the run, this wrapper's list is whatever the inner getter returns, and the
            // constructor's empty list is replaced.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;
        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // This happens before the inner ValidateTest so the details and current list are
            // handed over before validation.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            reflectionTestObj.ValidateTest();

            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Forwards grpMsgs with this list and the inner object's list.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
