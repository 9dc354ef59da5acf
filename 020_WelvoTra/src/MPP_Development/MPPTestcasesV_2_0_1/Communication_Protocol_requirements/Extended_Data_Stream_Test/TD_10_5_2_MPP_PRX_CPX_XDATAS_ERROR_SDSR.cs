/*
 * Wraps an inner TD_1_10_5_2_MPP_PRX_CPX_XDATAS_ERROR_SDSR test and passes state into and out of
 * it. ExecuteTestcase gives the inner object the current testCase, runs it, and stores the helper
 * list it exposes. ValidateTest gives the inner object the same testCase and the stored list, then
 * runs its validation. The helper list is how results pass from the run to the validation, so
 * execution has to come first.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_10_5_2_MPP_PRX_CPX_XDATAS_ERROR_SDSR : iTestCase
    {
        #region Properties,data members

        TD_1_10_5_2_MPP_PRX_CPX_XDATAS_ERROR_SDSR reflectionTestObj;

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

        public TD_10_5_2_MPP_PRX_CPX_XDATAS_ERROR_SDSR()
        {
            reflectionTestObj = new TD_1_10_5_2_MPP_PRX_CPX_XDATAS_ERROR_SDSR();

            // The tester communication configuration is fetched with false and exposed through
            // ObjComm; neither method here passes it to the inner object.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool blnActualValidationResult = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            // The list read back here is the one ValidateTest returns to the inner object, unless
            // a caller replaces it in between.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return blnActualValidationResult;
        }

        public bool ValidateTest()
        {
            bool blnActualValidationResult = false;

            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();

            // This flag is never assigned the inner validation's outcome, so the method returns
            // false.
            return blnActualValidationResult;
        }
    }
}
