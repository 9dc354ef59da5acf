/*
 * Runs the TD_7_2_4 frequency-modulation test through the QITestCasesV_1_3_2 class of the same
 * name. The inner object receives this test case's details, executes, and supplies the validation
 * list this wrapper then exposes. Validation is forwarded to it unchanged.
 */
using TelroTra;
using LordeLix;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_7_2_4_MP_TX_COM_MOD_TC2a_Frequency_Modulation : iTestCase
    {
        #region Variables
        /// <summary>
        /// Inner test object, built in the constructor, that performs every step of execution and
        /// validation.
        /// </summary>
        QITestCasesV_1_3_2.TD_7_2_4_MP_TX_COM_MOD_TC2a_Frequency_Modulation reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;

        QiDataResultsModel.TestCaseDetails testObj = null;

        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set { m_ObjComm = value; } }

        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set { _qivalidation = value; } }
        #endregion

        public TD_7_2_4_MP_TX_COM_MOD_TC2a_Frequency_Modulation()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_7_2_4_MP_TX_COM_MOD_TC2a_Frequency_Modulation();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool returnValue = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the list made in the constructor with the inner object's list, so callers
            // see the helpers it collected.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return returnValue;
        }

        public bool ValidateTest()
        {
            bool returnValue = false;
            // The inner result is ignored and false is returned; grading is recorded in the shared
            // test case details.
            reflectionTestObj.ValidateTest();
            return returnValue;
        }
    }
}
