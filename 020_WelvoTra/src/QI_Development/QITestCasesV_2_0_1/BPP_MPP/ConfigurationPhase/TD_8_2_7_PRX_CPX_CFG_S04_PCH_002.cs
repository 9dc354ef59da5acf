/*
 * Runs test case TD.8.2.7 through the same-named class in the QITestCasesV_133 namespace, which
 * this wrapper creates once and calls for every step. ExecuteTestcase passes the current testCase
 * down, runs the delegate and adopts the helper list it returns. ValidateTest gives the test
 * object and that list to ModuleHelperTPT before the delegate validates. Set testCase first, and
 * run ExecuteTestcase before ValidateTest.
 */
using System.Collections.Generic;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConfigurationPhase
{
    /// <summary>
    /// Requirement #: n/a
    /// TestCase #: TD.8.2.7 (_PRX_CPX_CFG_S04_PCH_002)
    /// </summary>
    public class TD_8_2_7_PRX_CPX_CFG_S04_PCH_002 : iTestCase, iUpdateTestcaseReflection
    {
        #region  PROTECTED VARIABLES

        WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_7_PRX_CPX_CFG_S04_PCH_002 reflectionTestObj;
        #endregion
        #region Testcase functions

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_2_7_PRX_CPX_CFG_S04_PCH_002()
        {
            // The wrapper's only worker; all execution and validation are forwarded to this
            // instance.
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase.TD_8_2_7_PRX_CPX_CFG_S04_PCH_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static flag on ModuleHelperTPT that stays set for every test case constructed
            // afterwards.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;

            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // _qivalidation now points at the list the delegate's property returned, replacing the
            // empty list from the constructor.
            this._qivalidation = reflectionTestObj.qIvalidationhelpers;

            // Always returns false; the delegate's own return value is discarded.
            return retVal;
        }

        
        public bool ValidateTest()
        {
            bool retVal = false;

            // Placed before the delegate's ValidateTest so that it works with testObj and the list
            // gathered during execution.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return retVal;
        }

        #endregion

        #region Status Message Update

        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
        #endregion
    }
}
