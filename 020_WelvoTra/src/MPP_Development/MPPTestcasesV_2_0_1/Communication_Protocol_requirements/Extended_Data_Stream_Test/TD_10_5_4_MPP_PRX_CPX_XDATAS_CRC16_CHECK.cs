/*
 * Forwards test execution and validation to an inner TD_1_10_5_4_MPP_PRX_CPX_XDATAS_CRC16_CHECK
 * object. ExecuteTestcase sets the inner testCase, runs the inner test, and then takes over the
 * inner helper list. ValidateTest sets the inner testCase and helper list from this object and
 * calls the inner validation. Only the helper list carries data from the run to the validation, so
 * the order is run first, then validate.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_10_5_4_MPP_PRX_CPX_XDATAS_CRC16_CHECK : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// The inner object does all test work; the members of this class only route testCase and
        /// the helper list to and from it.
        /// </summary>
        TD_1_10_5_4_MPP_PRX_CPX_XDATAS_CRC16_CHECK reflectionTestObj;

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

        public TD_10_5_4_MPP_PRX_CPX_XDATAS_CRC16_CHECK()
        {
            reflectionTestObj = new TD_1_10_5_4_MPP_PRX_CPX_XDATAS_CRC16_CHECK();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            // The stored list is replaced by the inner one, so the empty list created in the
            // constructor is dropped after the first run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // The inner run's outcome does not reach this flag, so it returns false.
            return blnFncRes;
        }

        public bool ValidateTest()
        {
            bool blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();

            return blnFncRes;
        }
    }
}
