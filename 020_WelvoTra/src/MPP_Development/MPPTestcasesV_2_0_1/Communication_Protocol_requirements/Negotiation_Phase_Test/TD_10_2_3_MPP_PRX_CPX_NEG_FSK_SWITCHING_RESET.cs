/*
 * Runs a test by forwarding it to an inner TD_1_10_2_4_MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET object,
 * as named in the field and constructor below. ExecuteTestcase pushes testCase in, runs the inner
 * test, and stores its helper list. ValidateTest pushes testCase and the stored list back into the
 * same object and calls its validation. The stored list is the state shared between the two calls,
 * so the run has to happen first.
 */
using System;
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_10_2_3_MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET : iTestCase
    {
        #region Properties,data members

        /// <summary>
        /// The inner type's name differs from this class's name; all calls here go to that type.
        /// </summary>
        TD_1_10_2_4_MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET reflectionTestObj;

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

        public TD_10_2_3_MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET()
        {
            reflectionTestObj = new TD_1_10_2_4_MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET();

            // ObjComm is set from the configuration lookup, called with false, and is not passed
            // on to the inner object here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;

            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return blnFncRes;
        }

        public bool ValidateTest()
        {
            Boolean blnFncRes = false;

            reflectionTestObj.testCase = this.testObj;
            // If this runs before ExecuteTestcase, the inner validation receives the empty list
            // from the constructor.
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            reflectionTestObj.ValidateTest();



            return blnFncRes;
        }
    }
}
