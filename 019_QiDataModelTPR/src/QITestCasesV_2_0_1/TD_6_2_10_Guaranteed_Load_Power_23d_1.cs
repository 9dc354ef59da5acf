/*
 * Adapts the test case of the same name in QITestCasesV_1_3_2 to this namespace's iTestCase by
 * delegating to it. ExecuteTestcase hands the current TestCaseDetails to the wrapped instance,
 * runs it and adopts its validation helpers. ValidateTest forwards to the same instance.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_10_Guaranteed_Load_Power_23d_1 : iTestCase
    {
        /// <summary>
        /// Wrapped instance created in the constructor; all execution and validation work is done
        /// by it.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_10_Guaranteed_Load_Power_23d_1 reflectionTestObj;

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
        public TD_6_2_10_Guaranteed_Load_Power_23d_1()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_10_Guaranteed_Load_Power_23d_1();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bTestResult = false;
            // This is the only place the wrapped case receives testObj, so ExecuteTestcase has to
            // run before ValidateTest.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the list made in the constructor with the wrapped case's list, so readers
            // of qIvalidationhelpers see what it captured.
            this._qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bTestResult;
        }

        public bool ValidateTest()
        {
            bool bTestResult = false;
            reflectionTestObj.ValidateTest();
            return bTestResult;
        }
    }
}
