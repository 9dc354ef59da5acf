/*
 * Forwards a test to an inner TD_1_10_2_7_MPP_PRX_CPX_NEG_SEQ_SEND_RX_ECAP object. On execution,
 * testCase goes into the inner object, its test runs, and its helper list is stored here. On
 * validation, testCase and the stored list go back into that object before its ValidateTest is
 * called. The helper list carries the run's entries into validation, so ExecuteTestcase must be
 * called first.
 */
using System;
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_10_2_6_MPP_PRX_CPX_NEG_SEQ_SEND_RX_ECAP : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// This single inner instance receives every forwarded call, so anything it holds from the
        /// run is still there during validation.
        /// </summary>
        TD_1_10_2_7_MPP_PRX_CPX_NEG_SEQ_SEND_RX_ECAP reflectionTestObj;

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

        public TD_10_2_6_MPP_PRX_CPX_NEG_SEQ_SEND_RX_ECAP()
        {
            reflectionTestObj = new TD_1_10_2_7_MPP_PRX_CPX_NEG_SEQ_SEND_RX_ECAP();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            Boolean blnFncRes = false;

            // Setting testCase on every call means the most recent value assigned through the
            // property is the one used.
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



            // The flag keeps its initial false and is returned as is; the inner result is not
            // copied into it.
            return blnFncRes;


        }
    }
}
