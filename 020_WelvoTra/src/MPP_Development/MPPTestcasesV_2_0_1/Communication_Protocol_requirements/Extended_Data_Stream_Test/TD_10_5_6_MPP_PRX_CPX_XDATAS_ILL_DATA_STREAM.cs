/*
 * Delegates one test to an inner TD_1_10_5_6_MPP_PRX_CPX_XDATAS_ILL_DATA_STREAM object.
 * ExecuteTestcase passes testCase in, runs the inner test, and keeps its helper list. ValidateTest
 * passes testCase and that list back before calling the inner validation. The only thing linking
 * the two calls is the helper list stored in this object, so the calls must be made in that order.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_10_5_6_MPP_PRX_CPX_XDATAS_ILL_DATA_STREAM : iTestCase
    {
        #region Properties,data members

        TD_1_10_5_6_MPP_PRX_CPX_XDATAS_ILL_DATA_STREAM reflectionTestObj;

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

        public TD_10_5_6_MPP_PRX_CPX_XDATAS_ILL_DATA_STREAM()
        {
            reflectionTestObj = new TD_1_10_5_6_MPP_PRX_CPX_XDATAS_ILL_DATA_STREAM();

            // ObjComm is filled here from the shared configuration lookup, called with false, and
            // can be replaced through its setter.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool blnFncRes = false;

            // Assigning testCase on each call lets the same inner object follow whatever details
            // the caller last set here.
            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return blnFncRes;
        }

        public bool ValidateTest()
        {
            bool blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();

            // The inner validation's result is not captured, so the flag's starting value, false,
            // is what gets returned.
            return blnFncRes;
        }
    }
}
