using QiDataResultsModel;
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements;


namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Physical_Layer_Requirements
{
    /// <summary>
    /// Adapter that runs the older TD_1_9_6 test class under this test id and shares its packet
    /// list and result object.
    /// </summary>
    public class TD_9_7_MPP_PRX_PHY_ASK_MOD : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        TD_1_9_6_MPP_PRX_PHY_ASK_MOD reflectionTestObj = null;

        /// <summary>Gets or sets the test case.</summary>
        /// <value>The test case.</value>
        public TestCaseDetails testCase { get { return this.testObj; } set { this.testObj = value; } }

        /// <summary>Gets or sets the object comm.</summary>
        /// <value>The object comm.</value>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>Gets or sets the qivalidationhelpers.</summary>
        /// <value>The qivalidationhelpers.</value>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }

        /// <summary>Initializes a new instance of the <see cref="TD_9_7_MPP_PRX_PHY_ASK_MOD" /> class.</summary>
        public TD_9_7_MPP_PRX_PHY_ASK_MOD()
        {
            reflectionTestObj = new TD_1_9_6_MPP_PRX_PHY_ASK_MOD();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>Executes the testcase.</summary>
        /// <returns><c>true</c> if compliance test case is completed, <c>false</c> otherwise...</returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Set before the run, because the wrapped object records results on this test case.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Keeps the wrapped object's list so a later ValidateTest sees the captured packets.
            this._qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        /// <summary>Validats the test.</summary>
        /// <returns>Compliance Validation Result.</returns>
        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;
            reflectionTestObj.ValidateTest();
            // Always false. The verdict is held in the test case result object, not in this return
            // value.
            return flag;
        }
    }
}
