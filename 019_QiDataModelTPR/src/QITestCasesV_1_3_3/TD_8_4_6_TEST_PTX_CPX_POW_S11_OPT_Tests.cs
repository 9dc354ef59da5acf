/*
 * Wraps the identically named TD_8_4_6 test cases from the QITestCasesV_1_3_2 namespace so they
 * run under QITestCasesV_1_3_3 through iTestCase. Each wrapper creates its inner object once in
 * the constructor. ExecuteTestcase hands that object the current testCase, runs it and then adopts
 * its validation-helper list, and ValidateTest simply forwards. testCase therefore has to be set
 * before ExecuteTestcase, and the wrapper's own ObjComm is never passed to the inner object.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_3 
{
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;
    using QiDataModelTPR.QITestCasesV_1_3_2;

    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_017 : iTestCase
    {
        /// <summary>
        /// Inner test case that does the actual capture and validation; it is created in the
        /// constructor and reused for every run.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_017 reflectionTestObj = null;

        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_017()
        {
            this.reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_017();

            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The reference is copied at call time, so a testCase assigned after this call does
            // not reach the inner object until the next ExecuteTestcase.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Replaces the wrapper's own list with the inner object's list, so both then refer to
            // the same instance and the list created in the constructor is dropped.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            // Validation runs entirely inside the inner object, against the testCase it received
            // in the last ExecuteTestcase, and its results are written there.
            this.reflectionTestObj.ValidateTest();
            return retVal;
        }
    }

    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_018: iTestCase
    {
        /// <summary>
        /// Same delegation pattern as the 017 wrapper, targeting the 018 case.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_018 reflectionTestObj = null;

        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_018()
        {
            this.reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_018();

            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            this.reflectionTestObj.ValidateTest();
            return retVal;
        }
    }

}
