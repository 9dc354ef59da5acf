/*
 * Runs the 5 W thermal performance case for version 1.3.3 by delegating to the 1.3.2 class of the
 * same name. ExecuteTestcase hands that class the test case details, runs it, and takes over its
 * helper list. ValidateTest runs the inner validation.
 */
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_5_2_1_Thermal_Performance_of_5W : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Inner 1.3.2 case that does the work. It is created with this wrapper and receives
        /// testCase only when ExecuteTestcase runs.
        /// </summary>
        private QITestCasesV_1_3_2.TD_5_2_1_Thermal_Performance_of_5W reflectionTestObj;
        public TD_5_2_1_Thermal_Performance_of_5W()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_5_2_1_Thermal_Performance_of_5W();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isSuccess = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The inner list is taken by reference, so the engine's ping and SS checks see the
            // same helpers the inner ValidateTest uses.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return isSuccess;
        }

        public bool ValidateTest()
        {
            bool isSuccess = false;
            reflectionTestObj.ValidateTest();

            return isSuccess;
        }
    }
}
