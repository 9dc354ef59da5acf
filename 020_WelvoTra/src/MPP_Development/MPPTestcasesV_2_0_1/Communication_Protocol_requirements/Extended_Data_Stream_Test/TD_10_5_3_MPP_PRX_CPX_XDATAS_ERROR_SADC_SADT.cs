/*
 * Runs the test through an inner TD_1_10_5_3_MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT object created in
 * the constructor. In ExecuteTestcase the current testCase goes in, the inner test runs, and the
 * inner helper list comes back here. In ValidateTest the testCase and that list go back to the
 * same object, and its validation runs. Because the list is carried between the calls,
 * ValidateTest depends on ExecuteTestcase having run first.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_10_5_3_MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// One inner object lasts for the lifetime of this wrapper, so the run and the validation
        /// share it.
        /// </summary>
        TD_1_10_5_3_MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT reflectionTestObj;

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

        public TD_10_5_3_MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT()
        {
            reflectionTestObj = new TD_1_10_5_3_MPP_PRX_CPX_XDATAS_ERROR_SADC_SADT();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFncRes = false;

            // The current testCase is copied in before the run, so the inner test works on the
            // details held here.
            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return blnFncRes;
        }

        public bool ValidateTest()
        {
            bool blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            // Without running ExecuteTestcase first, this pushes the empty list from the
            // constructor, or one a caller assigned, into the inner object.
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();

            return blnFncRes;
        }
    }
}
