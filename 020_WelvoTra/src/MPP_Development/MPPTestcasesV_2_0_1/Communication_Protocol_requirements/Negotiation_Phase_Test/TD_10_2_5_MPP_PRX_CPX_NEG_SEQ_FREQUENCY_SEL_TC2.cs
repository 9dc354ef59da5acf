/*
 * Delegates one test to an inner TD_1_10_2_6_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2 object.
 * ExecuteTestcase copies in testCase, runs the inner test, and stores the helper list the inner
 * object exposes. ValidateTest copies testCase and that stored list back into the same object and
 * runs its validation. The stored list links the two steps, so validation relies on a prior run.
 */
using System;
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_10_2_5_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2 : iTestCase
    {
        #region Properties,data members

        TD_1_10_2_6_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2 reflectionTestObj;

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

        public TD_10_2_5_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2()
        {
            reflectionTestObj = new TD_1_10_2_6_MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC2();

            // The list starts empty and non-null, so it can be read or passed on before any run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            // After this assignment, the list in this object is the one the inner run exposed.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return blnFncRes;
        }

        public bool ValidateTest()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();


            // The inner validation's outcome is not captured here, so the method returns false.
            return blnFncRes;
        }
    }
}
