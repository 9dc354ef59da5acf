/*
 * Wraps the V_1_3_2 test case of the same name behind the iTestCase interface. The caller assigns
 * testCase, then ExecuteTestcase hands that details object to the inner instance, runs it, passes
 * its boolean result straight back and takes over the validation helper list it reports.
 * ValidateTest forwards directly to the same inner instance.
 */
using PacketModuleLib;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_001:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Fully qualified because, inside this namespace, the bare class name would resolve to
        /// this wrapper class itself rather than to the V_1_3_2 type.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_001 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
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

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // testCase must be assigned before this call, because the inner instance only sees the
            // details copied here.
            reflectionTestObj.testCase = testObj;
            Result = reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            Result = reflectionTestObj.ValidateTest();
            return Result;
        }
    }
}
