using System.Collections.Generic;
using QiDataResultsModel;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements;


namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Physical_Layer_Requirements
{
    /// <summary>
    /// Adapter that runs the older TD_1_9_5 test class under this test id and copies its captured
    /// packets back. All capture and judging happens in the wrapped object.
    /// </summary>
    public class TD_9_6_MPP_PRX_PHY_ASK_MOD_L2 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        TD_1_9_5_MPP_PRX_PHY_ASK_MOD_L2 reflectionTestObj = null;

        /// <summary>Gets or sets the test case.</summary>
        /// <value>The test case.</value>
        public TestCaseDetails testCase { get { return this.testObj; } set { this.testObj = value; } }

        /// <summary>Gets or sets the object comm.</summary>
        /// <value>The object comm.</value>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>Gets or sets the qivalidationhelpers.</summary>
        /// <value>The qivalidationhelpers.</value>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }

        /// <summary> Initializes a new instance of the <see cref="TD_9_6_MPP_PRX_PHY_ASK_MOD_L2" /> class.</summary>
        public TD_9_6_MPP_PRX_PHY_ASK_MOD_L2()
        {
            reflectionTestObj = new TD_1_9_5_MPP_PRX_PHY_ASK_MOD_L2();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>Executes the testcase.</summary>
        /// <returns><c>true</c> if compliance test case is completed, <c>false</c> otherwise...</returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // The wrapped object must get this test case before it runs, since it reads the
            // selection, id and result object from it.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces this list with the wrapped object's list, so ValidateTest later passes back
            // the same packets the run captured.
            this._qivalidation = reflectionTestObj.qIvalidationhelpers;
            // Always false, whatever the wrapped run returned.
            return flag;
        }

        /// <summary>Validats the test.</summary>
        /// <returns>Compliance Validation Result.</returns>
        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.testCase = testObj;
            // Passes in the list kept here, so validation that runs without a prior
            // ExecuteTestcase still works on packets set from outside.
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;
            reflectionTestObj.ValidateTest();
            return flag;
        }
    }
}
