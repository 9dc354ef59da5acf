/*
 * Forwards the test to an inner TD_1_10_5_7_MPP_PRX_CPX_XDATAS_CRC16_REPORT object. A run copies
 * testCase into it, executes it, and stores the helper list it exposes. Validation copies testCase
 * and the stored list back into it and then calls its validation. Since the list links the run to
 * the validation, ExecuteTestcase must be called before ValidateTest.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_10_5_7_MPP_PRX_CPX_XDATAS_CRC16_REPORT : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// All test logic lives in this inner object; both methods send their work to this single
        /// instance.
        /// </summary>
        TD_1_10_5_7_MPP_PRX_CPX_XDATAS_CRC16_REPORT reflectionTestObj;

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

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        #endregion

        public TD_10_5_7_MPP_PRX_CPX_XDATAS_CRC16_REPORT()
        {
            reflectionTestObj = new TD_1_10_5_7_MPP_PRX_CPX_XDATAS_CRC16_REPORT();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            // The stored helper list is taken from the inner object after its run, so the next
            // ValidateTest returns these entries to it.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return blnFncRes;
        }

        public bool ValidateTest()
        {
            bool blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            // The helper list is set only after testCase, so both are in place before the inner
            // validation begins.
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();

            return blnFncRes;

        }
    }
}
