/*
 * Seventeen adapter classes, ILL_002 through ILL_018, each wrap the same-named V_1_3_2 test case
 * behind iTestCase. Every adapter follows the same flow. The caller assigns testCase.
 * ExecuteTestcase then copies that details object into the inner instance, runs it, and replaces
 * qIvalidationhelpers with the list that instance reports. ValidateTest forwards to the inner
 * instance. Each adapter creates its own inner instance in its constructor, so ExecuteTestcase and
 * ValidateTest on one adapter always reach the same inner object.
 */
using PacketModuleLib;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_002:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The full namespace is required because the bare name would resolve to this adapter
        /// class, not to the V_1_3_2 test case it wraps.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_002 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_002()
        {
            // The inner instance is created once here and reused by every ExecuteTestcase and
            // ValidateTest call on this adapter.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting with an empty list means qIvalidationhelpers is non-null before the first
            // run.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Copy the details in before running; if testCase was never assigned, the inner
            // instance receives null.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After the run, the adapter exposes whatever list the inner instance reports, and the
            // empty list from the constructor is dropped.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // This reaches the same inner instance that ExecuteTestcase ran, so it sees whatever
            // that run left on it.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    /// <summary>
    /// Adapter for the V_1_3_2 ILL_003 case; it uses the same assign, execute, validate sequence as
    /// the class above.
    /// </summary>
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_003:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_003 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Holds the details assigned through testCase; nothing is passed to the inner instance
        /// until ExecuteTestcase copies it across.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_003()
        {
            // A fully qualified name is needed here, as in the field declaration, to construct the
            // V_1_3_2 type rather than this adapter.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_003();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // testCase is read at call time, so assigning a new value after this point has no
            // effect on a run already in progress.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Any list assigned through the setter before this point is overwritten here.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // ValidateTest does not copy testCase again, so it works with the details handed over
            // by the last ExecuteTestcase call.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_004:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Set only by the constructor and never reassigned, so it lives for the whole life of this
        /// adapter.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_004 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// The setter accepts any list, including null, but the next ExecuteTestcase call
        /// overwrites it with the inner instance's list.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_004()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_004();
            // The tester communication configuration is fetched once per adapter and exposed
            // through ObjComm; this adapter does not hand it to the inner instance.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // The details must be copied before the inner ExecuteTestcase runs, because that call
            // reads the inner instance's own testCase, not this adapter's field.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Reading the helpers only after execution means callers who read qIvalidationhelpers
            // before ExecuteTestcase get the constructor's empty list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // This call relies on the inner instance created at construction and on whatever state
            // ExecuteTestcase left on it.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    /// <summary>
    /// Adapter for the V_1_3_2 ILL_005 case, wired the same way as the other adapters in this
    /// namespace.
    /// </summary>
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_005 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_005 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_005()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_005();
            // Every adapter in this namespace passes false to GetTesterCommCfgObject.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Hand the caller's details object to the inner instance before running it.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The helper list reported by the inner instance becomes this adapter's list once the
            // run has finished.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // This forwards to the same inner instance, so it should follow ExecuteTestcase on
            // this adapter.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_006:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_006 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Null until a caller assigns testCase; ExecuteTestcase passes the current value to the
        /// inner instance as is.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_006()
        {
            // Each adapter owns its own inner instance, so two ILL_006 adapters never share
            // execution state through this field.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_006();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // The order matters: the inner instance has to hold the details before its
            // ExecuteTestcase is called.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // qIvalidationhelpers is replaced only here, never inside ValidateTest.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Validation is done entirely by the inner instance; this adapter adds no checks of
            // its own.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_007:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The wrapped V_1_3_2 test case, named in full so that it is not confused with this
        /// adapter of the same name.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_007 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_007()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_007();
            // ObjComm can be replaced later through its setter; the value fetched here is only the
            // initial one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            reflectionTestObj.testCase = testObj;
            // Assign testCase before calling, otherwise a null details object is handed to the
            // inner instance.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Relies on the inner instance that ExecuteTestcase has already run.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_008:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Created in the constructor and shared by ExecuteTestcase and ValidateTest, which is how
        /// results from a run reach validation.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_008 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_008()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_008();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The initial empty list keeps the helper getter from returning null before any
            // execution.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // The details flow one way, from this adapter to the inner instance, on each
            // execution.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This picks up the helpers produced by the run just completed.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Validation works on the inner instance's state, not on this adapter's fields.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_009:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_009 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Stores the details between assignment and execution; ExecuteTestcase is the only place
        /// it is read.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_009()
        {
            // The inner instance is built eagerly, so constructing an adapter also constructs its
            // V_1_3_2 test case.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_009();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Every ExecuteTestcase call copies the details again, so a new testCase takes effect
            // on the next run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Callers should read qIvalidationhelpers after this method returns to see results
            // from the inner run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Calls straight through to the inner instance of the same case number.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_010:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The full namespace is needed to reach the V_1_3_2 class of the same name from within
        /// this namespace.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_010 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_010()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_010();
            // The configuration object is fetched at construction and returned by the ObjComm
            // getter until replaced.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // The inner test case reads the details from its own testCase property, so they are
            // copied across here first.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The list is taken from the inner instance after the run, replacing any earlier one.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // ValidateTest should come after ExecuteTestcase, since both work on the same inner
            // instance.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_011:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The V_1_3_2 ILL_011 instance that does the actual work for this adapter.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_011 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_011()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_011();
            // Fetched with false, the same argument every adapter in this namespace passes.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // The details object set through testCase is handed over unchanged.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Execution results surface to callers only through this reassignment.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Validation is left to the inner instance; nothing here changes the helper list.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_012:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_012 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// The caller's details for this case, assigned through testCase before execution.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_012()
        {
            // Construct the wrapped V_1_3_2 ILL_012 case once for this adapter's lifetime.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_012();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // This copy must happen before the inner run, because the inner instance works only
            // from its own testCase.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopt the helpers the inner run reported.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Forwards to the inner instance that holds the state of the last execution.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_013:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_013 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Remains null until testCase is set, and a null value is forwarded as is.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_013()
        {
            // Each ILL_013 adapter gets its own V_1_3_2 ILL_013 instance here.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_013();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Push the current details into the inner instance ahead of its run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The helper list is refreshed from the inner instance on each execution.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Relies on the inner instance having already run through ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_014:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Fully qualified so that it names the V_1_3_2 ILL_014 type rather than this adapter.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_014 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_014()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_014();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The empty list is what callers see until the first ExecuteTestcase call.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Copy the details in first, so the inner run works with the caller's case data.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Take the helpers from the inner instance once the run has finished.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Validation happens on the inner instance only.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_015:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_015 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Read only by ExecuteTestcase, which passes it to the inner instance.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_015()
        {
            // The inner V_1_3_2 ILL_015 case is created together with this adapter.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_015();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // The order here matters: the details are assigned before the inner run, not after it.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this line, qIvalidationhelpers reports the inner instance's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Delegates to the inner instance that the preceding ExecuteTestcase ran.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_016:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The wrapped V_1_3_2 ILL_016 case, shared by both test methods.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_016 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_016()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_016();
            // The configuration object can be read or replaced through ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Each execution sends the latest testCase value to the inner instance.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the adapter's helper list with the inner instance's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // This uses the same inner instance that ExecuteTestcase used.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_017:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_017 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Holds the caller's details until ExecuteTestcase forwards them.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_017()
        {
            // Build the V_1_3_2 ILL_017 case this adapter forwards to.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_017();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // The inner instance must hold the details before its ExecuteTestcase is called.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Helpers from the inner run become visible through qIvalidationhelpers.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Validation is performed by the inner ILL_017 instance.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
    public class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_018:iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The wrapped V_1_3_2 ILL_018 case, fully qualified for the same name-resolution reason as
        /// in the other adapters.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_018 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_018()
        {
            // The inner case is constructed here and kept for this adapter's lifetime.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_018();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Hand the caller's details to the inner instance before running it.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After the run, this adapter exposes the inner instance's helper list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // This is the last step of the sequence, after testCase has been assigned and
            // ExecuteTestcase has run.
            reflectionTestObj.ValidateTest();
            return Result;
        }
    }
}
