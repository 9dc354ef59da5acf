/*
 * Provides eighteen test-case classes, suffixes 003 through 020, that each implement iTestCase by
 * delegating to the class of the same name in QITestCasesV_1_3_2. Every wrapper builds its inner
 * instance and an empty validation list in its constructor, and stores a tester communication
 * configuration obtained from QI_TesterCommCfg.GetTesterCommCfgObject(false). ExecuteTestcase is
 * expected to run after testCase has been assigned: it copies the details onto the inner object,
 * runs it, then takes over the inner object's validation-helper list. ValidateTest forwards
 * straight to the inner object, so it works on whatever state the earlier execution left there.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    using QiDataModelTPR.QITestCasesV_1_3_2;
    using System.Collections.Generic;

    /// <summary>
    /// Adapts the QITestCasesV_1_3_2 case of the same name to iTestCase. The outer object holds the
    /// test details and the validation list, while the inner one carries out execution and
    /// validation.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Declared without a modifier, so it is private. The fully qualified name is required:
        /// written bare, the name would bind to this class itself, because types of the enclosing
        /// namespace are found before the using directive is consulted, and the constructor would
        /// then recurse on itself.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003 reflectionTestObj;
        /// <summary>
        /// Holds the validation helpers that callers see. It is only the empty list from the
        /// constructor until ExecuteTestcase swaps in the inner object's list.
        /// </summary>
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// A list assigned through this setter lasts only until the next ExecuteTestcase, which
        /// overwrites the field with the inner object's list.
        /// </summary>
        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003()
        {

            // One inner instance is created per wrapper and reused for every ExecuteTestcase and
            // ValidateTest call, so any state it keeps between calls carries over from one call to
            // the next.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003();

            // Stored in the field behind ObjComm; a caller can replace it afterwards through that
            // property.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so that qIvalidationhelpers is not null before the first execution.
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Must come before the run so the inner case works on the details assigned right now;
            // if testCase was never set, the inner case receives null.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Takes the inner list by reference, not a copy of its entries, so the constructor's
            // list is dropped and any later change to that same list instance shows through
            // qIvalidationhelpers.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            // No testCase is passed here. The inner object receives one only from ExecuteTestcase,
            // so calling this first leaves the inner case without details from this wrapper.
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Same delegation pattern as the 003 wrapper, bound to the QITestCasesV_1_3_2 class with
    /// suffix 004.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_004 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Fully qualified so that it names the QITestCasesV_1_3_2 class and not this wrapper,
        /// which has the identical simple name.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_004 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_004()
        {

            // Created once here and shared by every later execute and validate call on this
            // wrapper.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_004();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Hands over the current details before running; a value assigned to testCase after
            // this call does not reach the inner case until the next execution.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the wrapper's list with the inner object's list reference, discarding the
            // empty list created in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            // Relies on the testCase the inner object received during the last ExecuteTestcase,
            // since nothing is copied here.
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Wrapper for the suffix 005 case; every call is passed through to the QITestCasesV_1_3_2
    /// instance held in reflectionTestObj.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_005 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Uses the full namespace because the inner class and this wrapper share the simple name.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_005 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_005()
        {

            // The inner case exists from construction onward, so ExecuteTestcase and ValidateTest
            // never see it null.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_005();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Order matters: the details are assigned to the inner case before it runs, not after.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this line, qIvalidationhelpers on the wrapper and on the inner object refer to
            // the same list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 006 wrapper; testCase is held here and pushed into the inner QITestCasesV_1_3_2
    /// object at execution time.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Private by default; typed with the full namespace to reach the inner class rather than
        /// this one.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006()
        {

            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Copies the wrapper's details across so the inner run uses them; a null testCase is
            // passed on as null.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // The helpers produced by the inner run become the wrapper's list by reference.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            // Forwards only; validation works on the state the inner object kept from its last
            // execution.
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 007 wrapper delegating execution and validation to its QITestCasesV_1_3_2
    /// counterpart.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007()
        {

            // Single inner instance per wrapper, reused on every call.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Must run before the inner ExecuteTestcase so the inner case reads the details
            // assigned now.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Swaps in the inner object's list, so a list set earlier through qIvalidationhelpers
            // is lost at this point.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 008 wrapper following the same execute-then-adopt-helpers sequence as the others in
    /// this namespace.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Qualified with the QITestCasesV_1_3_2 namespace; a bare name would refer to this wrapper
        /// class.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008()
        {

            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Passes the current testCase to the inner object ahead of execution.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Shares the inner list instead of copying its entries.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 009 wrapper; holds the details and the helper list while the inner QITestCasesV_1_3_2
    /// object does the work.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009()
        {

            // Built once in the constructor and kept for the lifetime of the wrapper.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // The inner case sees whatever testCase holds at this moment, including null if it was
            // never assigned.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // The wrapper's helper list now refers to the inner object's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 010 wrapper with the same delegation: details in, run, helper list back.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// The full namespace picks the inner class over this one of the same simple name.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010()
        {

            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Sets the inner case's details before it runs; reversing these two lines would run it
            // on stale or null details.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the inner list by reference, replacing the constructor's empty list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 011 wrapper forwarding to the QITestCasesV_1_3_2 class of the same name.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_011 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_011 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_011()
        {

            // The inner instance is reused, so repeated executions act on one object.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_011();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Pushes the current details into the inner case before its run.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // After execution, callers reading qIvalidationhelpers get the inner object's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 012 wrapper; execution and validation both run on the single inner QITestCasesV_1_3_2
    /// instance.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012()
        {

            // Created before the configuration and list so that the inner case exists throughout
            // the rest of construction.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // The inner case receives this wrapper's testCase before running.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Any list assigned to qIvalidationhelpers before execution is replaced here.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 013 wrapper following the shared pattern of this namespace.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013()
        {

            // One inner object per wrapper, kept across calls.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Copies details before the run so the inner case does not keep details from an
            // earlier execution.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // The list reference is shared with the inner object from here on.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 014 wrapper delegating to its QITestCasesV_1_3_2 namesake.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_014 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_014 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_014()
        {

            // Single inner instance, created at construction and used by both public methods.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_014();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Passes the current testCase, or null if none was assigned, to the inner case.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the wrapper's list with the inner object's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 015 wrapper; the inner QITestCasesV_1_3_2 object does the execution and validation.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015()
        {

            // Reused for every call on this wrapper, so state kept in the inner case persists
            // between calls.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Must precede the inner run so it sees the details assigned now.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the helpers produced by the inner run by reference.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 016 wrapper with the same flow: copy details, run, adopt helper list.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016()
        {

            // Inner instance built once and held in reflectionTestObj.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // The inner case is given the wrapper's current details before executing.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // The constructor's empty list is dropped in favour of the inner object's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 017 wrapper forwarding both operations to the QITestCasesV_1_3_2 class of the same
    /// name.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017()
        {

            // Shared inner object for all later calls on this wrapper.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Updates the inner details ahead of each run, so a new testCase takes effect on the
            // next execution.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Exposes the inner list through the wrapper by sharing the reference.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 018 wrapper following the common delegation pattern.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018()
        {

            // The inner case exists from construction, so the forwarding calls below have a
            // target.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Sends the current testCase to the inner object before it runs.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // The wrapper now reports the inner object's validation helpers.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 019 wrapper; details go in on execution and helpers come back afterwards.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019()
        {

            // Created once; every execute and validate call goes to this same instance.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Assigning first means the run uses the details held at call time.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Shares the inner list reference, replacing whatever list was there before.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }

    /// <summary>
    /// Suffix 020 wrapper, the last in this namespace, delegating to its QITestCasesV_1_3_2
    /// counterpart.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020 : QiDataModelTPR.iTestCase
    {
        #region Global Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020 reflectionTestObj;
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QiDataModelTPR.QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public Methods
        /// <summary>
            /// constructor to initialize the test case
            /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020()
        {

            // Single inner instance reused across calls.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QiDataModelTPR.QIvalidationhelper>();

        }

        /// <summary>
        /// executes the script
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Pushes the wrapper's current details into the inner case before running it.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // After the run, qIvalidationhelpers refers to the list the inner case holds.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            // Validation uses the details the inner object received at its last execution; none
            // are passed here.
            reflectionTestObj.ValidateTest();
            return flag;
        }
        #endregion
    }
}
