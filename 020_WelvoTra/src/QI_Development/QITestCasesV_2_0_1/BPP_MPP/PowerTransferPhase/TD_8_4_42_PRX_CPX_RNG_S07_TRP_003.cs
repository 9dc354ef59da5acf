/*
 * Acts as an internal adapter that runs the QITestCasesV_133 test class of the same name through
 * the iTestCase interface. Set testCase first, then call ExecuteTestcase. It copies the details
 * into the inner object, runs it and takes back its validation helper list. ValidateTest gives
 * ModuleHelperTPT the details, the inner object and that list, then lets the inner object
 * validate. updateValidationHelper sends grouped messages with both lists to the helper.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;
namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    class TD_8_4_42_PRX_CPX_RNG_S07_TRP_003:iTestCase,iUpdateTestcaseReflection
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
        /// Created in the constructor, so every method here can forward to it.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_42_PRX_CPX_RNG_S07_TRP_003 reflectionTestObj;
        public TD_8_4_42_PRX_CPX_RNG_S07_TRP_003()
        {
            // Building the inner object comes before the configuration lookup and the shared flag
            // write.
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_42_PRX_CPX_RNG_S07_TRP_003();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This flag lives on shared state reached through ModuleHelperTPT, so it is not
            // specific to this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool testExecutionStatus = false;
            // Copied across before the run so the inner test uses these details. A null testObj
            // stays null.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // Takes the inner object's list in place of the one created in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;

        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // Called before the inner ValidateTest so the details and list are passed over first.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Forwards the grouped messages with both helper lists.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
