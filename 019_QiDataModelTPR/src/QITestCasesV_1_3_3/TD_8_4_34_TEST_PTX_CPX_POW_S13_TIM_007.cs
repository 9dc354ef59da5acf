/*
 * Adapts a group of test cases to the iTestCase interface by forwarding each call to an inner test
 * object built in the constructor. Every class follows the same path: the caller sets testCase and
 * calls ExecuteTestcase, which hands that TestCaseDetails to the inner object, runs it and then
 * takes over the inner object's qIvalidationhelpers. The caller may then call ValidateTest, which
 * forwards to the inner object's ValidateTest with no arguments. Most inner types come from the
 * QITestCasesV_1_3_2 namespace under a name whose TD section number is one lower than the
 * wrapper's. The two S14 wrappers use types from
 * TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests, and the two S11_DTL wrappers
 * keep the same section number. The classes share no fields with each other.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{  
    /// <summary>
    /// Forwards to TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_007 in QITestCasesV_1_3_2. One inner object
    /// is created per wrapper and reused by every ExecuteTestcase and ValidateTest call, so any
    /// state it keeps between runs carries over from one run to the next.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_007 : iTestCase
    {
        /// <summary>
        /// Assigned in the constructor and never reassigned, so it is non-null for the wrapper's
        /// whole life. All of the actual test work happens in this object; the wrapper only moves
        /// details in and helpers out.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_007 reflectionTestObj;

        /// <summary>
        /// Stays null until a caller assigns testCase. It reaches the inner object only when
        /// ExecuteTestcase copies it across.
        /// </summary>
        private TestCaseDetails testObj= null;

        /// <summary>
        /// Setting this alone does not update the inner object; a new value takes effect at the
        /// next ExecuteTestcase call.
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

         /// <summary>
         /// Filled in the constructor from the static QI_TesterCommCfg.GetTesterCommCfgObject call
         /// with false; the ObjComm setter can replace it afterwards.
         /// </summary>
         private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Starts as an empty list so the getter returns non-null before the first run.
        /// ExecuteTestcase replaces this reference with the inner object's list, so items added to
        /// the original list are dropped at that point.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// A list assigned through this setter is overwritten by the next ExecuteTestcase, so read
        /// it after that call rather than seeding it beforehand.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// All three fields are set here before any method can run. Constructing the wrapper also
        /// runs the inner test's constructor.
        /// </summary>
        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_007()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_007();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Steps in order: copy the current details into the inner object, run it, then pick up the
        /// validation helpers it produced. If testCase was never set, null is passed on and its
        /// handling is left to the inner object.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Taken after the inner run so the list reflects that run. If the inner getter returns
            // null here, qIvalidationhelpers becomes null as well.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        /// <summary>
        /// Passes no details to the inner object; it works with whatever testCase the last
        /// ExecuteTestcase handed over, so ExecuteTestcase should be called first.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Wraps TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_008 from QITestCasesV_1_3_2, with the same members
    /// and the same call order as the TIM_007 wrapper above.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_008 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_008 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_008()
        {
            // The wrapper's 8_4_34 prefix pairs with the inner type's 8_4_33 prefix, while the
            // S13_TIM suffix stays identical.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_008();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // This runs on every call, so a testCase changed between two runs is the one the inner
            // test receives on the second run.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // The list created in the constructor is released here; from now on the getter returns
            // the inner object's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Third of the S13_TIM wrappers in section 8_4_34; forwards to the TIM_009 inner test in
    /// QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_009 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_009 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_009()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_009();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Replaced on the first ExecuteTestcase; until then, callers reading
            // qIvalidationhelpers see an empty, non-null list.
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Validation works on the inner object's own state from the last run; nothing from
            // this wrapper is passed in.
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Forwards to TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_010, keeping the one-lower section offset.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_010 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_010 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_010()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_010();
            // The tester configuration is fetched separately for each wrapper instance, each time
            // through the same static call with false.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // If the inner ExecuteTestcase throws, this line is skipped and the previous helper
            // list stays in place.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Forwards to TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_011; members and call order match the
    /// wrappers above.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_011 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_011 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_011()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_011();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // A null testCase is not rejected here; it is passed straight through to the inner
            // test.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this line the wrapper exposes whatever list reference the inner getter
            // returned.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Forwards to TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_012 in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_012 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_012 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_012()
        {
            // Created eagerly, so an exception from the inner constructor surfaces when this
            // wrapper is constructed, not when the test runs.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_012();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Only the inner object's validation runs; this wrapper adds no checks of its own.
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Forwards to TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_013.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_013 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_013 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_013()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_013();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Copying the details must come before the inner run, which reads the testCase it was
            // given.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Assigned only after the inner run returns normally.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Forwards to TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_014.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_014 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_014 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_014()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_014();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // The same TestCaseDetails reference is handed over each time, so the wrapper and the
            // inner test see the same details object.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Forwards to TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_015.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_015 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_015 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_015()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_015();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Reading qIvalidationhelpers before this point gives the empty constructor list, not
            // results.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Last wrapper in section 8_4_34; forwards to TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_016.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_016 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_016 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_016()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_016();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Call this only after ExecuteTestcase, since the inner object otherwise has not
            // received any testCase from this wrapper.
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// This S13_TIM_017 wrapper moves to section 8_4_35 and forwards to
    /// TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_017, which is still one number lower.
    /// </summary>
    public class TD_8_4_35_TEST_PTX_CPX_POW_S13_TIM_017 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_017 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_35_TEST_PTX_CPX_POW_S13_TIM_017()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_017();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // The details are pushed into the inner object here and nowhere else in the class.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// The inner type is TEST_PTX_CPX_POW_S14_TIM_001 from the V_1_3_3 Power_Transfer_Phase_Tests
    /// namespace, a name with no TD prefix. The public members and the call order are unchanged.
    /// </summary>
    public class TD_8_4_36_TEST_PTX_CPX_POW_S14_TIM_001 : iTestCase
    {
        /// <summary>
        /// Fully qualified because this inner type lives in a different namespace from the
        /// QITestCasesV_1_3_2 types used by most wrappers.
        /// </summary>
        private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S14_TIM_001 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_36_TEST_PTX_CPX_POW_S14_TIM_001()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S14_TIM_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Helpers come from the S14 inner test, so their content depends on that type rather
            // than on the QITestCasesV_1_3_2 tests.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Second wrapper over the V_1_3_3 Power_Transfer_Phase_Tests namespace; forwards to
    /// TEST_PTX_CPX_POW_S14_ACK_001.
    /// </summary>
    public class TD_8_4_37_TEST_PTX_CPX_POW_S14_ACK_001 : iTestCase
    {
        private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S14_ACK_001 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_37_TEST_PTX_CPX_POW_S14_ACK_001()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S14_ACK_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // The inner list reference replaces the constructor's list here, exactly as in the
            // other wrappers.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Back to QITestCasesV_1_3_2: section 8_4_38 maps to TD_8_4_37_TEST_PTX_CPX_POW_S15_ADC_001.
    /// </summary>
    public class TD_8_4_38_TEST_PTX_CPX_POW_S15_ADC_001 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_37_TEST_PTX_CPX_POW_S15_ADC_001 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_38_TEST_PTX_CPX_POW_S15_ADC_001()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_37_TEST_PTX_CPX_POW_S15_ADC_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Validation state belongs to the inner ADC test; this wrapper adds nothing to it.
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Section 8_4_39 maps to TD_8_4_38_TEST_PTX_CPX_POW_S15_ADT_001 in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_001 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_38_TEST_PTX_CPX_POW_S15_ADT_001 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_001()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_38_TEST_PTX_CPX_POW_S15_ADT_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Overwrites any list a caller set through qIvalidationhelpers before this run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Section 8_4_40 maps to TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_002 in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_40_TEST_PTX_CPX_POW_S15_ADT_002 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_002 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_40_TEST_PTX_CPX_POW_S15_ADT_002()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // A fresh testCase must be assigned before this call for a run to use new details;
            // otherwise the previous details are sent again.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// The one-lower offset does not hold here: section 8_4_3 maps to the inner type with the same
    /// 8_4_3 prefix, TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_001.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_001 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_001 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_001()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // After the inner run, the results come back only through the helper list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }

    /// <summary>
    /// Like DTL_001, keeps the same 8_4_3 prefix and forwards to
    /// TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_002 in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_002 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_002 reflectionTestObj;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_002()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // The current details are handed to the inner DTL test immediately before it runs.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // The constructor's list is replaced by the inner test's helpers, so callers should
            // read them only after this call.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // The inner validation uses the details passed in by the last ExecuteTestcase, so the
            // execute-then-validate order applies here too.
            reflectionTestObj.ValidateTest();
            return result;
        }
    }
}
