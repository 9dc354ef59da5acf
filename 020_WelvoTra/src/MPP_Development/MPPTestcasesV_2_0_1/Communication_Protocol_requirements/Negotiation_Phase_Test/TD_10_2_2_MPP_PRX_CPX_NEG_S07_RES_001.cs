/*
 * Delegates one test case to an inner TD_1_10_2_2_MPP_PRX_CPX_NEG_S07_RES_001 object.
 * ExecuteTestcase sets the inner testCase, runs the inner test, and keeps its validation helper
 * list. ValidateTest sets the inner testCase and that list on the same object before calling its
 * validation. The list carries state from the run to the validation, so running must come first.
 */
using System;
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_10_2_2_MPP_PRX_CPX_NEG_S07_RES_001 : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// One inner instance, created in the constructor, handles both the run and the validation.
        /// </summary>
        TD_1_10_2_2_MPP_PRX_CPX_NEG_S07_RES_001 reflectionTestObj;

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

        public TD_10_2_2_MPP_PRX_CPX_NEG_S07_RES_001()
        {
            reflectionTestObj = new TD_1_10_2_2_MPP_PRX_CPX_NEG_S07_RES_001();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            // This takes over the inner object's list in place of the empty one from the
            // constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // The inner run's result is not copied into this local, so the method returns false.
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
