/*
 * Each of the eighteen classes here fits one test case to iTestCase by owning one instance of a
 * same-named test class from another namespace and passing calls through to it. The first two wrap
 * classes from the V_1_3_3 power transfer phase test files, and the other sixteen wrap the classes
 * of the same name in QITestCasesV_1_3_2. A caller assigns testCase and then calls
 * ExecuteTestcase. That call pushes the details into the wrapped object, runs it and adopts its
 * validation-helper list. ValidateTest is then passed straight to the wrapped object. Each wrapper
 * also fetches its own tester communication object in its constructor.
 */
using System.Collections.Generic;
using QiDataResultsModel;


using PacketModuleLib;
using System.IO.Compression;
using System.Timers;



namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    /// <summary>
    /// Thin pass-through wrapper. Its only state is the wrapped test object, the test details
    /// handed to it, the communication object and the validation list read back after a run.
    /// </summary>
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_027 : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and reused for every run, so any state the wrapped
        /// object keeps between runs carries over from one ExecuteTestcase call to the next.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S11_ILL_027 reflectionTestObj;
        /// <summary>
        /// Filled by GetTesterCommCfgObject(false) in the constructor; the ObjComm setter lets a
        /// caller replace it afterwards.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Stays null until a caller assigns testCase, and ExecuteTestcase hands over whatever is
        /// stored here, null included.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// The constructor replaces the null initial value with an empty list, so callers reading
        /// qIvalidationhelpers before the first run get an empty list; ExecuteTestcase later swaps
        /// in the wrapped object's list.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// After a run this returns the same list object the wrapped test holds, so changes the
        /// wrapped object makes to that list show up here, and items a caller adds land in the
        /// wrapped object's list too.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Builds the wrapped test object, the communication object and the empty validation list,
        /// in that order; the test details are left unset.
        /// </summary>
        public
        TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_027() 
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S11_ILL_027();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Order matters here: testCase must be assigned before this call, because this is the only
        /// place the details are handed to the wrapped object.
        /// </summary>
        public
            bool ExecuteTestcase() {
            bool retVal = false;
            // The details are copied on every run, so a testCase assigned after this call reaches
            // the wrapped object only on the next ExecuteTestcase.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This is a reference assignment, so afterwards the wrapper and the wrapped object
            // share one list, and the constructor's list or any list a caller set earlier is
            // dropped.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        /// <summary>
        /// This only passes the call on and does not re-read the wrapped object's list, so if the
        /// wrapped ValidateTest replaces its list, qIvalidationhelpers still points at the one
        /// taken during ExecuteTestcase.
        /// </summary>
        public
            bool ValidateTest() {
            bool retVal = false;
            // The wrapped object validates against the details and state it received in the last
            // ExecuteTestcase, so calling this before any run works on the constructor's defaults.
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }


    /// <summary>
    /// Same pass-through pattern as the class above, but wrapping test case 028 from the same
    /// V_1_3_3 power transfer phase namespace.
    /// </summary>
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_028 : iTestCase
    {
        /// <summary>
        /// Fully qualified because the wrapped class lives in the test-files namespace rather than
        /// in this one; it is held for this wrapper's whole lifetime.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S11_ILL_028 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_028()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S11_ILL_028();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// As in 027: assign testCase first; the wrapped object then runs and its validation list
        /// replaces this wrapper's list.
        /// </summary>
        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this, qIvalidationhelpers and the wrapped object refer to one shared list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        /// <summary>
        /// Passes the call on without refreshing _qivalidation.
        /// </summary>
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }



    /// <summary>
    /// First of sixteen wrappers that pass calls to the same-named class in QITestCasesV_1_3_2, so
    /// the behaviour of this test case is whatever that class does.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_001 : iTestCase
    {
        /// <summary>
        /// The wrapped type shares this class's name, so the namespace prefix is what selects the
        /// QITestCasesV_1_3_2 class instead of this one.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_001 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_001()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The details reach the wrapped object only during this call, and its validation list is
        /// adopted at the end.
        /// </summary>
        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        /// <summary>
        /// Passes the call on to the wrapped object and leaves the adopted list reference as it is.
        /// </summary>
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }


    /// <summary>
    /// Wrapper for OPT_002; it passes calls to the class of the same name in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_002 : iTestCase
    {
        /// <summary>
        /// The qualified name picks the QITestCasesV_1_3_2 class with the same name; the instance
        /// is built in the constructor and kept.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_002 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_002()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the empty list made by the constructor with the list held by the wrapped
            // object.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }



    /// <summary>
    /// Wrapper for OPT_003, following the same assign-details, execute, adopt-list sequence.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_003 : iTestCase
    {
        /// <summary>
        /// Points at QITestCasesV_1_3_2's class of the same name, so any change to that class
        /// changes this test case as well.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_003 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_003()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_003();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            // If testCase was never assigned, null is what gets handed to the wrapped object here.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }


    /// <summary>
    /// Wrapper for OPT_004; each instance has its own wrapped object and its own communication
    /// object.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_004 : iTestCase
    {
        /// <summary>
        /// Built once per wrapper instance, so two wrappers of this type do not share a wrapped
        /// object.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_004 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_004()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_004();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // From here on, reading qIvalidationhelpers returns the wrapped object's list itself.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }



    /// <summary>
    /// Wrapper for OPT_005, passing calls to QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005 : iTestCase
    {
        /// <summary>
        /// The QITestCasesV_1_3_2 class with this name, created once and reused on every run.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            // Copied again on each run, so changing testCase between runs takes effect at the next
            // ExecuteTestcase.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }



    /// <summary>
    /// Wrapper for OPT_006 with the same call order: assign testCase, then ExecuteTestcase, then
    /// ValidateTest.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_006 : iTestCase
    {
        /// <summary>
        /// Wrapped instance from QITestCasesV_1_3_2, created in the constructor.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_006 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_006()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_006();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // A list assigned by a caller through qIvalidationhelpers before this point is
            // discarded here.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }




    /// <summary>
    /// Wrapper for OPT_007; everything it does goes through to the wrapped QITestCasesV_1_3_2
    /// object.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_007 : iTestCase
    {
        /// <summary>
        /// Kept for the wrapper's lifetime, so state the wrapped object builds up during one run is
        /// still present at the next.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_007 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_007()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_007();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        /// <summary>
        /// ValidateTest reuses the wrapped object's state from the last ExecuteTestcase rather than
        /// taking testCase again.
        /// </summary>
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }



    /// <summary>
    /// Wrapper for OPT_008, passing both calls through to QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_008 : iTestCase
    {
        /// <summary>
        /// The QITestCasesV_1_3_2 class with this name, instantiated once.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_008 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_008()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_008();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The wrapper now shares the wrapped object's list instead of holding its own.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }

    /// <summary>
    /// Wrapper for OPT_009; the sequence is assign details, run, adopt the validation list.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_009 : iTestCase
    {
        /// <summary>
        /// Refers to the QITestCasesV_1_3_2 class of the same name, built in the constructor.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_009 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_009()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_009();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            // The only point where testObj reaches the wrapped object.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }

    /// <summary>
    /// Wrapper for OPT_010, passing calls to QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_010 : iTestCase
    {
        /// <summary>
        /// Single wrapped instance reused across runs.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_010 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_010()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_010();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Reference assignment, so later changes the wrapped object makes to its list stay
            // visible through qIvalidationhelpers.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }


    /// <summary>
    /// Wrapper for OPT_011, following the same pass-through sequence.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_011 : iTestCase
    {
        /// <summary>
        /// QITestCasesV_1_3_2 class of the same name, created in the constructor.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_011 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_011()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_011();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        /// <summary>
        /// Does not refresh _qivalidation, so a list the wrapped object replaces during validation
        /// is not picked up.
        /// </summary>
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }


    /// <summary>
    /// Wrapper for OPT_012; the test logic lives in the wrapped object.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_012 : iTestCase
    {
        /// <summary>
        /// Created once per wrapper; state kept by the wrapped object persists between runs.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_012 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_012()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_012();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            // Assigning testCase after ExecuteTestcase has no effect until the next run copies it
            // here.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }



    /// <summary>
    /// Wrapper for OPT_013, passing calls to QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_013 : iTestCase
    {
        /// <summary>
        /// QITestCasesV_1_3_2 class with this name, held for the wrapper's lifetime.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_013 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_013()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_013();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces whatever list this wrapper held with the wrapped object's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }


    /// <summary>
    /// Wrapper for OPT_014, using the same assign, run, adopt-list order.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_014 : iTestCase
    {
        /// <summary>
        /// Wrapped QITestCasesV_1_3_2 instance from the constructor.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_014 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_014()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_014();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            // Validation works on whatever the wrapped object kept from its last run.
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }



    /// <summary>
    /// Wrapper for OPT_015; calls go straight to QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_015 : iTestCase
    {
        /// <summary>
        /// Single wrapped instance, reused on every ExecuteTestcase.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_015 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_015()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_015();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this, both objects hold one shared list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }



    /// <summary>
    /// Last wrapper here, for OPT_016, passing calls to the QITestCasesV_1_3_2 class of the same
    /// name.
    /// </summary>
    public class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_016 : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and kept for the wrapper's lifetime.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_016 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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

        public
        TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_016()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_016();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public
            bool ExecuteTestcase()
        {
            bool retVal = false;
            // testCase has to be assigned before this call for the wrapped object to receive the
            // details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        public
            bool ValidateTest()
        {
            bool retVal = false;
            // Passes the call on and leaves the list adopted during ExecuteTestcase unchanged.
            reflectionTestObj.ValidateTest();
            return retVal;
        }

    }



}
