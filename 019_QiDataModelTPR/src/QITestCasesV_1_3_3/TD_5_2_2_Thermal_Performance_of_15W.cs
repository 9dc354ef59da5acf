/*
 * Runs the 15 W thermal performance case for version 1.3.3 by delegating to the 1.3.2 class of the
 * same name. ExecuteTestcase passes that class the case details, runs it and adopts its helper
 * list. ValidateTest calls the inner validation.
 */
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_5_2_2_Thermal_Performance_of_15W : iTestCase
    {


        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Inner 1.3.2 case that does the work. It gets testCase only when ExecuteTestcase runs, so
        /// it must be run before ValidateTest.
        /// </summary>
        private QITestCasesV_1_3_2.TD_5_2_2_Thermal_Performance_of_15W reflectionTestObj;
        public TD_5_2_2_Thermal_Performance_of_15W()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_5_2_2_Thermal_Performance_of_15W();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isSuccess = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Holding the inner list by reference lets the engine's ping and SS checks work on the
            // helpers the inner ValidateTest reads.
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
