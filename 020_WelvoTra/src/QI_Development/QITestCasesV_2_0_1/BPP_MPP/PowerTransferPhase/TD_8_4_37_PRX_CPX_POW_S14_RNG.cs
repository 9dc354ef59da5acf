/*
 * Wraps a QITestCasesV_133 class with the same name and forwards execution and validation to it.
 * State flows in one direction at run time: testObj goes to the inner object, and the inner
 * object's helper list comes back into _qivalidation. ValidateTest sends both back through
 * ModuleHelperTPT and then validates the inner object. Calling ExecuteTestcase before ValidateTest
 * gives the helper the list produced by the run rather than the empty initial one.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;
namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_37_PRX_CPX_POW_S14_RNG:iTestCase,iUpdateTestcaseReflection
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
        /// This object is created in the constructor, and each method here forwards to this same
        /// instance.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_37_PRX_CPX_POW_S14_RNG reflectionTestObj;
        public TD_8_4_37_PRX_CPX_POW_S14_RNG()
        {
            // The inner instance is created before the configuration lookup and the flag write
            // that follow.
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_37_PRX_CPX_POW_S14_RNG();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This shared flag is set through the ModuleHelperTPT type and stays true after
            // construction, because nothing here resets it.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool testExecutionStatus = false;




            // Hands the wrapper's details to the inner object before it runs. A later change to
            // testCase on this wrapper only reaches the inner object through another
            // ExecuteTestcase or through the helper call in ValidateTest.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // Replaces the list created in the constructor with the inner object's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;

        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // The details and the current list go to the helper before the inner validation
            // starts.
            ModuleHelperTPT.updateRefObjInMainCs(testObj,reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();

            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Forwards grpMsgs with this wrapper's list and the inner object's list.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
