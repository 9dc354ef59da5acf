/*
 * Delegates one test case to an inner TD_1_10_5_1_MPP_PRX_CPX_XDATAS_DTS_TIMING object. During a
 * run, testCase is pushed into that object, its ExecuteTestcase is called, and its
 * qIvalidationhelpers list is kept here. During validation, testCase and the kept list are pushed
 * back into the same object before its ValidateTest runs. The stored list is the only state shared
 * between the two calls, so they must be made in that order.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_10_5_1_MPP_PRX_CPX_XDATAS_DTS_TIMING : iTestCase
    {
        #region Properties,data members

        TD_1_10_5_1_MPP_PRX_CPX_XDATAS_DTS_TIMING reflectionTestObj;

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

        public TD_10_5_1_MPP_PRX_CPX_XDATAS_DTS_TIMING()
        {
            // The inner object is created once here and reused by both ExecuteTestcase and
            // ValidateTest.
            reflectionTestObj = new TD_1_10_5_1_MPP_PRX_CPX_XDATAS_DTS_TIMING();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty rather than null, so reading qIvalidationhelpers before a run
            // yields an empty list.
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool blnActualValidationResult = false;


            // testCase is assigned before every inner call, so a value set through the property
            // after construction is still used.
            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return blnActualValidationResult;
        }

        public bool ValidateTest()
        {
            bool blnActualValidationResult = false;

            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();

            return blnActualValidationResult;
        }
    }
}
