/*
 * Exposes a set of iTestCase classes, each a thin pass-through to the class of the same name in
 * QITestCasesV_1_3_2. Each wrapper's constructor builds that delegate, fetches a tester
 * communication object from QI_TesterCommCfg.GetTesterCommCfgObject(false) and starts with an
 * empty validation list. A caller assigns testCase and then calls ExecuteTestcase. ExecuteTestcase
 * hands that TestCaseDetails to the delegate, runs it and takes over the delegate's
 * qIvalidationhelpers list. ValidateTest then runs the delegate's own validation. The wrappers
 * hold no test steps of their own, so what a test does is decided entirely by the delegate class.
 */
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;

using QiDataResultsModel;








namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    /// <summary>
    /// Wraps QITestCasesV_1_3_2.TD_6_2_2_Power_Control; of the wrappers here, only this one's
    /// ValidateTest hands the delegate's result back to its caller.
    /// </summary>
    public class TD_6_2_2_Power_Control : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and reused by every later call, so any state the
        /// delegate keeps between ExecuteTestcase and ValidateTest stays tied to this wrapper
        /// instance.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_2_Power_Control reflectionTestObj;
        /// <summary>
        /// Read only when ExecuteTestcase runs; assign it first, because a null or stale value is
        /// forwarded to the delegate as it stands.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Holds the empty list from the constructor until ExecuteTestcase runs, then the
        /// delegate's own list object; since List is a reference type, both objects then share one
        /// instance.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_6_2_2_Power_Control()
        {
            // Built before the other fields are set, so the delegate exists for every method call
            // once construction finishes.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_2_Power_Control();
            // Obtained from QI_TesterCommCfg with the argument false and kept behind the ObjComm
            // property.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Gives callers an empty, non-null list to read before any test has run.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Forwards whatever testCase holds at call time, so each run uses the current value
            // even if it was replaced since an earlier run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Taken after the run, so it reflects what the delegate produced; a read of
            // qIvalidationhelpers before ExecuteTestcase still sees the constructor's empty list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // The outcome is decided by the delegate's ValidateTest and passed through unchanged.
            status = reflectionTestObj.ValidateTest();
            return status;
        }

    }
    /// <summary>
    /// Pass-through for the CFF_001 case in QITestCasesV_1_3_2; it has no access modifier, so the
    /// class is internal to its assembly.
    /// </summary>
    class TD_9_2_1_TEST_PTX_APX_FLW_CFF_001 : iTestCase
    {
        /// <summary>
        /// The single delegate this wrapper drives for its whole lifetime; all test work happens
        /// inside it.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_1_TEST_PTX_APX_FLW_CFF_001 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Replaced by reference during ExecuteTestcase, so a caller holding the earlier empty list
        /// will not see the delegate's entries.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_9_2_1_TEST_PTX_APX_FLW_CFF_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_1_TEST_PTX_APX_FLW_CFF_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Set testCase before this call; the delegate receives exactly this reference, null
            // included.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the delegate's list object in place of the one made in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Validation runs inside the delegate against whatever it gathered during
            // ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return status;
        }

    }
    /// <summary>
    /// Internal pass-through for the FWC_001 case of QITestCasesV_1_3_2; every call is forwarded to
    /// the one delegate built in the constructor.
    /// </summary>
    class TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 : iTestCase
    {
        /// <summary>
        /// Lives as long as the wrapper, so repeated runs reuse the same delegate object.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_9_2_1_TEST_PTX_APX_FLW_FWC_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_1_TEST_PTX_APX_FLW_FWC_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The delegate reads the test details only through this assignment, so the order
            // testCase, then ExecuteTestcase, is required.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this step, changes made through either qIvalidationhelpers property reach the
            // same list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Checks are performed by the delegate; call ExecuteTestcase first so it has a test
            // case to work from.
            reflectionTestObj.ValidateTest();
            return status;
        }

    }
    /// <summary>
    /// Internal pass-through for the SFX_001 case of QITestCasesV_1_3_2, with the same construct,
    /// execute and validate order as the other wrappers.
    /// </summary>
    class TD_9_2_1_TEST_PTX_APX_FLW_SFX_001 : iTestCase
    {
        /// <summary>
        /// Holds the delegate that carries out this test case.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_1_TEST_PTX_APX_FLW_SFX_001 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_9_2_1_TEST_PTX_APX_FLW_SFX_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_1_TEST_PTX_APX_FLW_SFX_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Hands the current TestCaseDetails to the delegate at the start of each run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Exposes the delegate's validation entries to callers of this wrapper.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Delegates validation to the object that ran the test.
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
    /// <summary>
    /// Internal pass-through for the APV_001 case of QITestCasesV_1_3_2.
    /// </summary>
    class TD_9_2_2_TEST_PTX_APX_DIG_APV_001 : iTestCase
    {
        /// <summary>
        /// One delegate per wrapper, built eagerly in the constructor.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_2_TEST_PTX_APX_DIG_APV_001 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_9_2_2_TEST_PTX_APX_DIG_APV_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_2_TEST_PTX_APX_DIG_APV_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Copies the reference, not the details, so later edits to that TestCaseDetails object
            // are visible to the delegate too.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The list read through qIvalidationhelpers now comes from the delegate.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Run after ExecuteTestcase so the delegate validates the results of its own run.
            reflectionTestObj.ValidateTest();
            return status;
        }

    }
    /// <summary>
    /// Internal pass-through for the SRM_001 case of QITestCasesV_1_3_2.
    /// </summary>
    class TD_9_2_3_TEST_PTX_APX_DIG_SRM_001 : iTestCase
    {
        /// <summary>
        /// Delegate that performs the test; this wrapper only forwards to it.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_3_TEST_PTX_APX_DIG_SRM_001 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_9_2_3_TEST_PTX_APX_DIG_SRM_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_3_TEST_PTX_APX_DIG_SRM_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // testCase must already be set; this is the only point where the delegate is given it.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Taken after the run so the entries belong to the run just finished.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // The delegate decides the outcome of validation.
            reflectionTestObj.ValidateTest();
            return status;
        }

    }
    /// <summary>
    /// Internal pass-through for the SRM_002 case of QITestCasesV_1_3_2.
    /// </summary>
    class TD_9_2_4_TEST_PTX_APX_DIG_SRM_002 : iTestCase
    {
        /// <summary>
        /// Kept for the wrapper's lifetime so validation sees the same object that executed the
        /// test.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_4_TEST_PTX_APX_DIG_SRM_002 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_9_2_4_TEST_PTX_APX_DIG_SRM_002()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_4_TEST_PTX_APX_DIG_SRM_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Forwards the caller's TestCaseDetails before the delegate runs.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Swaps in the delegate's list; the constructor's empty list is dropped here.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Validation is left wholly to the delegate.
            reflectionTestObj.ValidateTest();
            return status;
        }

    }
    /// <summary>
    /// Internal pass-through for the SRM_003 case of QITestCasesV_1_3_2.
    /// </summary>
    class TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 : iTestCase
    {
        /// <summary>
        /// The delegate object this wrapper forwards every call to.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_9_2_5_TEST_PTX_APX_DIG_SRM_003()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_5_TEST_PTX_APX_DIG_SRM_003();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Passes the current test details across; leaving testCase unset forwards null.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Callers see the delegate's entries from here on.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Uses the delegate's state from the preceding ExecuteTestcase call.
            reflectionTestObj.ValidateTest();
            return status;
        }

    }
    /// <summary>
    /// Internal pass-through for the DRX_001 case of QITestCasesV_1_3_2.
    /// </summary>
    class TD_9_2_6_TEST_PTX_APX_DIG_DRX_001 : iTestCase
    {
        /// <summary>
        /// Built once, so one wrapper maps to one delegate for every run.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_6_TEST_PTX_APX_DIG_DRX_001 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_9_2_6_TEST_PTX_APX_DIG_DRX_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_6_TEST_PTX_APX_DIG_DRX_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Delivers the current TestCaseDetails to the delegate before it executes.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Shares the delegate's list with callers of this wrapper.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Validation logic lives in the delegate, not here.
            reflectionTestObj.ValidateTest();
            return status;
        }

    }
    /// <summary>
    /// Internal pass-through for the NDS_001 case of QITestCasesV_1_3_2.
    /// </summary>
    class TD_9_2_7_TEST_PTX_APX_CHA_NDS_001 : iTestCase
    {
        /// <summary>
        /// Delegate carrying this case's test steps and validation.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_7_TEST_PTX_APX_CHA_NDS_001 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_9_2_7_TEST_PTX_APX_CHA_NDS_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_9_2_7_TEST_PTX_APX_CHA_NDS_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Assign testCase before calling; the delegate gets exactly this value.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The list now points at the delegate's own collection.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Asks the delegate to check the run it just completed.
            reflectionTestObj.ValidateTest();
            return status;
        }

    }
    /// <summary>
    /// Public pass-through for TD_6_2_1_Selection_Phase in QITestCasesV_1_3_2, visible outside the
    /// assembly, unlike the internal wrappers above it.
    /// </summary>
    public class TD_6_2_1_Selection_Phase : iTestCase
    {
        /// <summary>
        /// Holds the delegate that performs the selection phase test.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_1_Selection_Phase reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_6_2_1_Selection_Phase()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_1_Selection_Phase();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The selection phase delegate reads its test details from this assignment.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Exposes the delegate's validation entries after the run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Validation is carried out by the delegate.
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
    /// <summary>
    /// Public pass-through for TD_6_1_3_Signal_Strength in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_6_1_3_Signal_Strength : iTestCase
    {
        /// <summary>
        /// The delegate for this signal strength case, kept for the wrapper's lifetime.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_3_Signal_Strength reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        public TD_6_1_3_Signal_Strength()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_3_Signal_Strength();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Forwards testCase at call time, so replacing it between runs changes what the next
            // run uses.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the delegate's list reference.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // The delegate validates its own results.
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
    /// <summary>
    /// Public pass-through for TD_6_1_4_Signal_Strength in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_6_1_4_Signal_Strength : iTestCase
    {
        /// <summary>
        /// Delegate for this signal strength case.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_4_Signal_Strength reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        public TD_6_1_4_Signal_Strength()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_4_Signal_Strength();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Passes the current test details to the delegate before execution.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this, qIvalidationhelpers on both objects refer to one list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Validation runs in the delegate that executed the test.
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
    /// <summary>
    /// Public pass-through for TD_6_1_2_Signal_Strength in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_6_1_2_Signal_Strength : iTestCase
    {
        /// <summary>
        /// Delegate for this signal strength case, built once in the constructor.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_2_Signal_Strength reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        public TD_6_1_2_Signal_Strength()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_2_Signal_Strength();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // testCase must be set beforehand; it is forwarded unchanged.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Callers now read the delegate's entries through this wrapper.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Checks are left to the delegate.
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
    /// <summary>
    /// Public pass-through for the Test_3b power signal case in QITestCasesV_1_3_2; the sibling 3a,
    /// 3c and 3d wrappers follow the same pattern with their own delegates.
    /// </summary>
    public class TD_6_1_1_Test_3b_Power_Signal_Characteristics : iTestCase
    {
        /// <summary>
        /// Delegate for the 3b case.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_1_Test_3b_Power_Signal_Characteristics reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        public TD_6_1_1_Test_3b_Power_Signal_Characteristics()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_1_Test_3b_Power_Signal_Characteristics();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Hands over the current TestCaseDetails before the run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the list the delegate filled during its run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Validation is done by the 3b delegate.
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
    /// <summary>
    /// Public pass-through for the Test_3c power signal case in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_6_1_1_Test_3c_Power_Signal_Characteristics : iTestCase
    {
        /// <summary>
        /// Delegate for the 3c case, reused across runs.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_1_Test_3c_Power_Signal_Characteristics reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        public TD_6_1_1_Test_3c_Power_Signal_Characteristics()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_1_Test_3c_Power_Signal_Characteristics();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Forwards testCase; an unassigned property passes null.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the constructor's list with the delegate's.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // The 3c delegate performs validation.
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
    /// <summary>
    /// Public pass-through for the Test_3d power signal case in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_6_1_1_Test_3d_Power_Signal_Characteristics : iTestCase
    {
        /// <summary>
        /// Delegate for the 3d case.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_1_Test_3d_Power_Signal_Characteristics reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        public TD_6_1_1_Test_3d_Power_Signal_Characteristics()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_1_Test_3d_Power_Signal_Characteristics();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The 3d delegate receives its test details only here.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Shares the delegate's list from this point on.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Validation is carried out by the 3d delegate.
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
    /// <summary>
    /// Public pass-through for the Test_3a power signal case in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_6_1_1_Test_3a_Power_Signal_Characteristics : iTestCase
    {
        /// <summary>
        /// Delegate for the 3a case.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_1_Test_3a_Power_Signal_Characteristics reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_6_1_1_Test_3a_Power_Signal_Characteristics()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_6_1_1_Test_3a_Power_Signal_Characteristics();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Passes the current TestCaseDetails reference to the delegate.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Exposes the delegate's validation list after the run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // The 3a delegate validates its own run.
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
    /// <summary>
    /// Public pass-through for TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a in QITestCasesV_1_3_2, last
    /// of the wrappers and built the same way as the rest.
    /// </summary>
    public class TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a : iTestCase
    {
        /// <summary>
        /// Delegate that runs this case.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Assign testCase before calling; the delegate reads it from this assignment.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Takes over the delegate's list, so the constructor's empty list is discarded.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Validation is left to the delegate that ran the test.
            reflectionTestObj.ValidateTest();
            return status;
        }

    }
}
