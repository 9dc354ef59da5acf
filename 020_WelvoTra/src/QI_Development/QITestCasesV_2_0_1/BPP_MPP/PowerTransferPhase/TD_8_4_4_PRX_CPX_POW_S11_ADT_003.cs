/*
 * Delegates a power transfer test case to the QITestCasesV_133 class of the same name and reports
 * its validation helpers through this wrapper. The constructor builds the inner object, gets the
 * tester communication configuration and sets a shared phase check flag. ExecuteTestcase copies
 * testObj in, runs the inner test and adopts its helper list. ValidateTest calls ModuleHelperTPT
 * with the details, the inner object and list before the inner validation runs.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_4_PRX_CPX_POW_S11_ADT_003: iTestCase,iUpdateTestcaseReflection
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
        /// The inner test, built once in the constructor. ExecuteTestcase and ValidateTest both act
        /// on this object.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_4_PRX_CPX_POW_S11_ADT_003 reflectionTestObj;

        public TD_8_4_4_PRX_CPX_POW_S11_ADT_003()
        {
            // The inner object is created first, so the forwarding methods always have an object
            // to call.
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_4_PRX_CPX_POW_S11_ADT_003();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This flag is set through the ModuleHelperTPT type and nothing here resets it, so it
            // stays true for any code that reads it.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool testExecutionStatus = false;
           
            
            // The details must be set before the inner ExecuteTestcase, or the inner run would not
            // use the details set on this wrapper.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // From this point, qIvalidationhelpers returns the inner object's list instead of the
            // constructor's empty list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return testExecutionStatus;
        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // The helper is given testObj, the inner object and the current list before the inner
            // object validates.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            reflectionTestObj.ValidateTest();

            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Passes grpMsgs with this wrapper's list and the inner object's list to
            // ModuleHelperTPT.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
