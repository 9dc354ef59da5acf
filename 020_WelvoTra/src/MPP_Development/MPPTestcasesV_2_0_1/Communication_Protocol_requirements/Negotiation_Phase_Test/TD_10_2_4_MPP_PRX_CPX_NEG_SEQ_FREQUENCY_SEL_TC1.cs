/*
 * Wraps an inner TD_1_10_2_5_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1 test object and passes state to
 * and from it. ExecuteTestcase supplies testCase, runs the inner test, and keeps the inner helper
 * list. ValidateTest supplies testCase and the kept list, then calls the inner validation. Only
 * the helper list carries results between the two calls, so ExecuteTestcase must run before
 * ValidateTest.
 */
using System;
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_10_2_4_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1 : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// This field holds the inner object that actually runs the test; the wrapper never
        /// replaces it after construction.
        /// </summary>
        TD_1_10_2_5_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1 reflectionTestObj;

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

        public TD_10_2_4_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1()
        {
            reflectionTestObj = new TD_1_10_2_5_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            Boolean blnFncRes = false;

            // testCase is copied before the run because the inner object has no other source for
            // it.
            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            // The local flag is never set from the inner run, so false is returned.
            return blnFncRes;
        }

        public bool ValidateTest()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();

            return blnFncRes;
        }
    }
}
