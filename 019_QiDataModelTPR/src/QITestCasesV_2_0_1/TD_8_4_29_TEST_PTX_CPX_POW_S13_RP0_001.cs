using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Test Case       : TD_8_4_29_TEST_PTX_CPX_POW_S13_RP0_001
    /// Description     : Verify Timing between Negotiation Request Packets
    /// Reference Req ID: S13_RP0_9
    /// </summary>
    public class TD_8_4_29_TEST_PTX_CPX_POW_S13_RP0_001 : iTestCase
    {
        /// <summary>
        /// This case delegates everything to the earlier implementation of the same check.
        /// Execution and validation both run on this object, so it must exist before either method
        /// is called.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_4_28_TEST_PTX_CPX_POW_S13_RP0_001 reflectionTestObj;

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
        public TD_8_4_29_TEST_PTX_CPX_POW_S13_RP0_001()
        {
            // The delegate is created here with its own communication and result objects. Only
            // testCase is handed to it later, so this class's ObjComm setter has no effect on the
            // run.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_28_TEST_PTX_CPX_POW_S13_RP0_001();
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
            // The test case must be assigned before execution, because the delegate reads its
            // selection flag and result object.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This replaces the local list with the delegate's list, so results come from the
            // delegate's capture and not from the empty list made in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // This always returns false. The outcome is carried by testCase.TestResultObject.
            return bRetVal;
        }

        /// <summary>
        /// This function validate the logged messages according to testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;          
            // Validation writes into the shared TestResultObject, so this object's
            // qIvalidationhelpers is not consulted here.
            reflectionTestObj.ValidateTest();
            return bRetVal;
        }
    }
}
