/*
 * Runs one test by delegating to an inner TD_1_10_5_10_MPP_PRX_CPX_XDATAS_REPEATED_SADC object
 * created in the constructor. ExecuteTestcase copies testCase into that object, runs it, and then
 * keeps the validation helper list the object exposes. ValidateTest hands testCase and that list
 * back before calling the inner validation. Call ExecuteTestcase first; otherwise validation
 * receives the empty list built at construction, or whatever a caller assigned.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_10_5_10_MPP_PRX_CPX_XDATAS_REPEATED_SADC : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// A single inner instance serves both methods, so anything it keeps between its run and
        /// its validation stays available.
        /// </summary>
        TD_1_10_5_10_MPP_PRX_CPX_XDATAS_REPEATED_SADC reflectionTestObj;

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

        public TD_10_5_10_MPP_PRX_CPX_XDATAS_REPEATED_SADC()
        {
            reflectionTestObj = new TD_1_10_5_10_MPP_PRX_CPX_XDATAS_REPEATED_SADC();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool blnActualValidationResult = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            // This replaces the empty list from the constructor with the inner object's list,
            // which is what ValidateTest later passes back.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // The inner object's result is not copied into this flag, so it is returned still
            // false.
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
