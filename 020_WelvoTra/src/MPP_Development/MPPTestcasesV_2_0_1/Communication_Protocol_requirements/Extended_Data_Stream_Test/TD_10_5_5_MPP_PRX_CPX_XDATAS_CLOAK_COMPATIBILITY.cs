/*
 * Wraps an inner TD_1_10_5_5_MPP_PRX_CPX_XDATAS_CLOAK_COMPATIBILITY test. The test details are
 * pushed in, the inner test runs, and its validation helper list is pulled back and stored here.
 * ValidateTest then pushes the details and that stored list back into the same inner object and
 * calls its validation. The helper list is the state shared between the two calls, so
 * ExecuteTestcase must come before ValidateTest.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_10_5_5_MPP_PRX_CPX_XDATAS_CLOAK_COMPATIBILITY : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// Built once in the constructor, this object receives every call forwarded from this
        /// class.
        /// </summary>
        TD_1_10_5_5_MPP_PRX_CPX_XDATAS_CLOAK_COMPATIBILITY reflectionTestObj;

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

        public TD_10_5_5_MPP_PRX_CPX_XDATAS_CLOAK_COMPATIBILITY()
        {
            reflectionTestObj = new TD_1_10_5_5_MPP_PRX_CPX_XDATAS_CLOAK_COMPATIBILITY();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting with a new empty list means the qIvalidationhelpers getter returns a list
            // rather than null before any run.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return blnFncRes;
        }

        public bool ValidateTest()
        {
            bool blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            // The helper list gathered during execution goes back to the inner object, which is
            // what its validation works from.
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();

            return blnFncRes;
        }
    }
}
