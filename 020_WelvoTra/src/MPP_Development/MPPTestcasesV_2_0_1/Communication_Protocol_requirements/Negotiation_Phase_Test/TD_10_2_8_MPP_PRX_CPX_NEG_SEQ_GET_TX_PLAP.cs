/*
 * Delegates a test to an inner TD_1_10_2_9_MPP_PRX_CPX_NEG_SEQ_GET_TX_PLAP object. ExecuteTestcase
 * passes testCase in, runs the inner test, and stores the helper list it produces. ValidateTest
 * passes testCase and the stored list back into the same object and calls its validation. The
 * helper list is the only state carried from the run to the validation, so the two calls must come
 * in that order.
 */
using System;
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_10_2_8_MPP_PRX_CPX_NEG_SEQ_GET_TX_PLAP : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// The inner object's type name is numbered differently from this class's name; this field
        /// is the only target of the forwarded calls.
        /// </summary>
        TD_1_10_2_9_MPP_PRX_CPX_NEG_SEQ_GET_TX_PLAP reflectionTestObj;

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

        public TD_10_2_8_MPP_PRX_CPX_NEG_SEQ_GET_TX_PLAP()
        {
            reflectionTestObj = new TD_1_10_2_9_MPP_PRX_CPX_NEG_SEQ_GET_TX_PLAP();

            // ObjComm comes from the configuration lookup, called with false, and is exposed only
            // through its property.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return blnFncRes;
        }

        public bool ValidateTest()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();


            // The inner validation's result is not stored, so the method returns the flag's
            // initial value, false.
            return blnFncRes;

        }
    }
}
