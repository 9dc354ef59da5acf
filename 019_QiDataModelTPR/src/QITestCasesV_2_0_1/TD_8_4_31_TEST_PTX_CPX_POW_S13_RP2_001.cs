using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Test Case : TD_8_4_31_TEST_PTX_CPX_POW_S13_RP2_001
    /// Description: Verify Timing between Negotiation Request Packet - Data key pack is sent containing analog polling interval
    /// Reference Req ID: S13_RP2_9
    /// </summary>
    public class TD_8_4_31_TEST_PTX_CPX_POW_S13_RP2_001 : iTestCase
    {
        /// <summary>
        /// This class delegates to an earlier implementation whose case number differs by one.
        /// Execution and validation both run on it.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_4_30_TEST_PTX_CPX_POW_S13_RP2_001 reflectionTestObj;

        /// <summary>
        /// This property will give the required informtion about the testcase
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Property for accessing QI standards
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// This object contains updated test case information and result of the test
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Set testcase object
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Set communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Get updated valdation helper
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_31_TEST_PTX_CPX_POW_S13_RP2_001()
        {
            // The delegate owns its own communication and result list. Only testCase is passed
            // across.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_30_TEST_PTX_CPX_POW_S13_RP2_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This function performs the following actions
        /// 1. Load the BPP and Rx/Id packets
        /// 3. Fetch and ready the MsgID and delay timings.
        /// 5. Wait for new packets to arrive for a specific time only.
        /// 6. Wait for completed or failed message from DataModel
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The test case must be set before execution, because the delegate reads its selection
            // flag and result object.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Results are taken from the delegate's list, which replaces the empty list from the
            // constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return bRetVal;
        }

        /// <summary>
        /// This function validate the logged messages according to testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;          
            // Validation writes into the shared TestResultObject. The return value is ignored, and
            // this method always returns false.
            reflectionTestObj.ValidateTest();
            return bRetVal;
        }
    }
}
