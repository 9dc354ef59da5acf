/*
 * Adapts a QITestCasesV_133 test class of the same name to run under the QITestCasesV_2_0_1
 * namespace. Execution works in three steps: copy testObj into the inner object, run it, then take
 * its validation helper list as this object's own. Validation works in two: pass this object's
 * details, the inner object and the list to ModuleHelperTPT, then call the inner ValidateTest. A
 * caller should set testCase and execute before validating.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;
namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_34_PRX_CPX_POW_S11_WDW_002:iTestCase,iUpdateTestcaseReflection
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
        /// The delegate target. It is assigned once in the constructor, and every method here reads
        /// it.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_34_PRX_CPX_POW_S11_WDW_002 reflectionTestObj;

        public TD_8_4_34_PRX_CPX_POW_S11_WDW_002()
        {
            // Creating the inner object first means the shared phase check flag is set after the
            // inner constructor has finished.
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_34_PRX_CPX_POW_S11_WDW_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This writes to state reached through ModuleHelperTPT, so all test objects built this
            // way leave it true.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {

            bool testExecutionStatus = false;




            // Done before the inner run so that it uses the details set on this wrapper.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // Adopts the inner object's helper list, and the list from the constructor is dropped.
            // Before this call runs, the getter returns that empty list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;

        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // The order matters: ModuleHelperTPT gets testObj, the inner object and the current
            // list before the inner validation starts.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();

            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Sends grpMsgs along with this list and the inner object's list to the shared helper.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
