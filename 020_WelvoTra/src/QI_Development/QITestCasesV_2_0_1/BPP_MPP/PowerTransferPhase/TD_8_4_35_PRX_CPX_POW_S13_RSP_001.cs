/*
 * Delegates a power transfer test case to the QITestCasesV_133 class of the same name and exposes
 * its results through this class's properties. ExecuteTestcase pushes the current test case
 * details into the inner object, runs it and then points qIvalidationhelpers at the inner object's
 * list. ValidateTest calls ModuleHelperTPT with the details, the inner object and that list, then
 * runs the inner validation. updateValidationHelper sends grouped messages through the same helper
 * type.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using QiDataResultsModel;
using System.Windows.Forms;
using CalibLibrary;
using TelbeTix;
namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_35_PRX_CPX_POW_S13_RSP_001:iTestCase,iUpdateTestcaseReflection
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
        /// Created once per wrapper in the constructor, so its state carries over from
        /// ExecuteTestcase to ValidateTest.
        /// </summary>
        QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_35_PRX_CPX_POW_S13_RSP_001 reflectionTestObj;

        public TD_8_4_35_PRX_CPX_POW_S13_RSP_001()
        {
            // The inner test object exists from construction, so the methods below can use it
            // without a null check.
            reflectionTestObj = new QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase.TD_8_4_35_PRX_CPX_POW_S13_RSP_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // The flag is set by every constructor call through the ModuleHelperTPT type, so it is
            // shared rather than kept per instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {

            bool testExecutionStatus = false;


            // The inner object takes the wrapper's details first. If testCase was never set, null
            // goes across.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // After a run, this class and the inner object use the list returned by the inner
            // getter, not the one created at construction.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return testExecutionStatus;

        }

        public bool ValidateTest()
        {
            bool validateStatus = false;
            // The helper is called before the inner ValidateTest, and this order lets it pass
            // details and helper list down.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();

            return validateStatus;
        }

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Gives ModuleHelperTPT the grouped messages plus this object's list and the inner
            // object's list.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
