/*
 * Adapts six in-power-transfer FOD test cases from the earlier MPPTestcases set to the V_2_0_1
 * iTestCase contract. Every class holds one inner object made in its constructor, plus its own
 * fields for the test case details, the comm config and the validation list. ExecuteTestcase hands
 * the details to the inner object, runs it, and adopts the inner validation list. ValidateTest
 * hands both the details and that list back before running the inner validation. Both methods
 * return false whatever the inner object does.
 */
using WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.FOD_Requirements.In_Power_transfer_test
{
    public class TD_12_2_1_MPP_PRX_FOD_MPLA_PARAM_CHECK : iTestCase
    {
        /// <summary>
        /// This is the inner implementation, and all real testing happens in its ExecuteTestcase
        /// and ValidateTest.
        /// </summary>
        MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_1_MPP_PRX_FOD_MPLA_PARAM_CHECK reflectionTestObj = null;
        /// <summary>
        /// Setting this does not reach the inner object; the inner object gets the value only when
        /// one of the two methods below runs.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;

            }

        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {

                m_ObjComm = value;

            }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_12_2_1_MPP_PRX_FOD_MPLA_PARAM_CHECK()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_1_MPP_PRX_FOD_MPLA_PARAM_CHECK();
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Each wrapper gets a fresh empty list, so no two wrappers share a validation list
            // before their first run.
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            // This is set before the inner call so the run sees the current details rather than a
            // value left from an earlier call. The wrapper does no null check, so an unset
            // testCase is passed on as null.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // The constructor's empty list is replaced here. A caller still holding that old list
            // reference will not see anything the run produced.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            // Without a prior ExecuteTestcase this passes the constructor's empty list, or
            // whatever a caller set, so the inner validation gets no list from a run.
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
    /// <summary>
    /// This is the same forwarding wrapper, around
    /// TD_1_12_2_2_MPP_PRX_FOD_MEAS_WINDOW_OFFSET_TIMING.
    /// </summary>
    public class TD_12_2_2_MPP_PRX_FOD_MEAS_WINDOW_OFFSET_TIMING : iTestCase
    {
        MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_2_MPP_PRX_FOD_MEAS_WINDOW_OFFSET_TIMING reflectionTestObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;

            }

        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {

                m_ObjComm = value;

            }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_12_2_2_MPP_PRX_FOD_MEAS_WINDOW_OFFSET_TIMING()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_2_MPP_PRX_FOD_MEAS_WINDOW_OFFSET_TIMING();
            // Each wrapper calls GetTesterCommCfgObject(false) itself, and whether those calls
            // return one shared object is decided inside that method.
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            // Calling ExecuteTestcase again reruns the same inner instance with the details as
            // they are now.
            this.reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            // A caller can swap the list through the qIvalidationhelpers setter between execute
            // and validate, and this line then forwards the swapped list.
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
    /// <summary>
    /// This is the same forwarding wrapper, around TD_1_12_2_3_MPP_PRX_FOD_MPLA_INTERVAL_CHECK.
    /// </summary>
    public class TD_12_2_3_MPP_PRX_FOD_MPLA_INTERVAL_CHECK : iTestCase
    {
        MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_3_MPP_PRX_FOD_MPLA_INTERVAL_CHECK reflectionTestObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;

            }

        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {

                m_ObjComm = value;

            }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_12_2_3_MPP_PRX_FOD_MPLA_INTERVAL_CHECK()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_3_MPP_PRX_FOD_MPLA_INTERVAL_CHECK();
            // The stored config stays available to callers through ObjComm, and its setter
            // replaces it without touching the inner object.
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // After this assignment the wrapper holds the inner object's list reference and no
            // longer holds its own.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            // The details are pushed again here, so validation follows the latest testCase even if
            // it changed after ExecuteTestcase.
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
    /// <summary>
    /// This is the same forwarding wrapper, around TD_1_12_2_4_MPP_PRX_FOD_RESPONSE_VALID_DEVICE.
    /// </summary>
    public class TD_12_2_4_MPP_PRX_FOD_RESPONSE_VALID_DEVICE : iTestCase
    {
        MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_4_MPP_PRX_FOD_RESPONSE_VALID_DEVICE reflectionTestObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;

            }

        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {

                m_ObjComm = value;

            }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_12_2_4_MPP_PRX_FOD_RESPONSE_VALID_DEVICE()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_4_MPP_PRX_FOD_RESPONSE_VALID_DEVICE();
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            // The bool the inner run returns is discarded, and only the list read on the next line
            // is carried back.
            this.reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            // The order matters here: testCase and the list are both set before the inner
            // ValidateTest runs.
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
    /// <summary>
    /// This is the same forwarding wrapper, around
    /// TD_1_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS.
    /// </summary>
    public class TD_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS : iTestCase
    {
        MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS reflectionTestObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;

            }

        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {

                m_ObjComm = value;

            }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS();
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // This line is what lets the later ValidateTest see what this run collected.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            // This is the wrapper's only route into the inner validation, and the result is
            // ignored.
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
    /// <summary>
    /// This is the same forwarding wrapper, around TD_1_12_2_6_MPP_PRX_FOD_LOAD_REG_NAK.
    /// </summary>
    public class TD_12_2_6_MPP_PRX_FOD_LOAD_REG_NAK : iTestCase
    {
        MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_6_MPP_PRX_FOD_LOAD_REG_NAK reflectionTestObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;

            }

        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {

                m_ObjComm = value;

            }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_12_2_6_MPP_PRX_FOD_LOAD_REG_NAK()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test.TD_1_12_2_6_MPP_PRX_FOD_LOAD_REG_NAK();
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // If the inner property yields null, qIvalidationhelpers becomes null for the caller
            // and for the next ValidateTest.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            // The return value below stays false whatever the inner validation finds.
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
}
