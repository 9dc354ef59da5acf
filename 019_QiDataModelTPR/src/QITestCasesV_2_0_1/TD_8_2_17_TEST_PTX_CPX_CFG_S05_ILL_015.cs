/*
 * Wraps one instance of the same-named test case class in the QITestCasesV_1_3_2 namespace so it
 * runs through iTestCase. ExecuteTestcase copies the current test case details in, runs it and
 * adopts its validation helper list; ValidateTest, which passes nothing across, should follow on
 * the same wrapper.
 */
using System.Collections.Generic;



namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_015 : iTestCase
    {
        /// <summary>
        /// Each wrapper keeps its own inner instance for both calls, so details set by
        /// ExecuteTestcase carry over to ValidateTest.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_015 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;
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

        // List of handles to structure containing definition of expected/correct data elements in a particular message
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        bool ReturnVal;

        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_015()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_015();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ReturnVal = false;
        }

        public bool ExecuteTestcase()
        {
            // The only point where testCase reaches the inner object; assign it before this.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Takes the inner object's list in place of the constructor's empty one.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return ReturnVal;
        }

        public bool ValidateTest()
        {
            reflectionTestObj.ValidateTest();
            return ReturnVal;
        }
    }
}
