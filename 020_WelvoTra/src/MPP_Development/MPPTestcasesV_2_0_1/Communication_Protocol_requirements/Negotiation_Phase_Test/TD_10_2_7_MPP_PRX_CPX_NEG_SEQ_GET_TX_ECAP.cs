/*
 * Runs one test through an inner TD_1_10_2_8_MPP_PRX_CPX_NEG_SEQ_GET_TX_ECAP object.
 * ExecuteTestcase assigns testCase to it, runs it, and keeps the helper list it exposes.
 * ValidateTest assigns testCase and the kept list to the same object and then calls its
 * validation. Because the list is passed from one call to the next, a run must come before
 * validation.
 */
using System;
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_10_2_7_MPP_PRX_CPX_NEG_SEQ_GET_TX_ECAP : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// One inner instance handles all work, and it is created in the constructor before any
        /// method can run.
        /// </summary>
        TD_1_10_2_8_MPP_PRX_CPX_NEG_SEQ_GET_TX_ECAP reflectionTestObj;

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

        public TD_10_2_7_MPP_PRX_CPX_NEG_SEQ_GET_TX_ECAP()
        {
            reflectionTestObj = new TD_1_10_2_8_MPP_PRX_CPX_NEG_SEQ_GET_TX_ECAP();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            // The inner list replaces the constructor's empty list and is what ValidateTest hands
            // back.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return blnFncRes;
        }

        public bool ValidateTest()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            // testCase is assigned first, then the list, so both are in place before the inner
            // validation starts.
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();



            return blnFncRes;
        }
    }
}
