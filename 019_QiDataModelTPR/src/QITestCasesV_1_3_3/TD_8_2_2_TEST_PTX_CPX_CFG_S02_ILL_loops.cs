/*
 * Wraps a set of test cases one-for-one around the same-named classes in QITestCasesV_1_3_2 and
 * forwards each call to them. Each wrapper implements iTestCase. A caller assigns testCase, then
 * calls ExecuteTestcase, which copies the details to the wrapped object, runs it and adopts its
 * list of validation helpers. The caller then calls ValidateTest, which asks the wrapped object to
 * validate. After execution, wrapper and inner object hold the same TestCaseDetails reference and
 * the same List<QIvalidationhelper> instance. Both entry points return a local flag that stays
 * false, so results have to be read from those shared objects.
 */
using TelroTra;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    /// <summary>
    /// Forwards case 015 to its QITestCasesV_1_3_2 counterpart. Apart from holding references and
    /// copying them across, all work is done by that inner object.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_015 : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and reused for every run. Any state the inner test keeps
        /// therefore carries over between repeated ExecuteTestcase calls on this wrapper.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_015 reflectionTestObj;
        /// <summary>
        /// The setter only stores the reference. The details reach the inner object inside
        /// ExecuteTestcase, so they must be assigned before that call.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        /// <summary>
        /// Backed by m_ObjComm. No code here passes this value to reflectionTestObj, so replacing
        /// it does not change what the inner test uses.
        /// </summary>
        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Starts as null, but the constructor replaces it with an empty list. qIvalidationhelpers
        /// is therefore not null after construction unless a caller assigns null.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_015()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_015();
            // The argument false is passed straight through; what it selects is decided inside
            // GetTesterCommCfgObject.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // Because the copy happens here and not in the testCase setter, the inner object sees
            // whichever details were assigned last before the run.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Takes the inner object's list reference instead of copying its entries. The empty
            // list from the constructor is dropped, and later changes the inner object makes to
            // that same list show through qIvalidationhelpers.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            // returnStatus is never reassigned, so false comes back whatever the inner run did.
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // If the inner object swaps in a new helper list during validation, this wrapper keeps
            // the older one, because the reference is only copied in ExecuteTestcase.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Same forwarding shape for case 016, paired by name with the QITestCasesV_1_3_2 class of the
    /// same name.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_016 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_016 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        /// <summary>
        /// Filled by the constructor and never replaced by code here. It only changes if a caller
        /// assigns ObjComm.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Builds the inner object first, so reflectionTestObj is set for the wrapper's whole
        /// lifetime. No method here checks it for null.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_016()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_016();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // With testCase never assigned, null is handed on here, and the inner run decides how
            // to treat it.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Example: if the inner run leaves three helpers in its list,
            // qIvalidationhelpers.Count reads 3 after this line, while the method still returns
            // false.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // The bool from the inner ValidateTest is ignored. Callers need to inspect the helpers
            // or test case details for the outcome.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 017; like its siblings, it contains no test logic of its own.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_017 : iTestCase
    {
        /// <summary>
        /// Private, so the inner object is reachable only through the forwarding methods and the
        /// properties they copy.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_017 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Each new wrapper gets its own inner object and its own empty list. Two wrappers for case
        /// 017 share nothing set up here, apart from whatever GetTesterCommCfgObject returns.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_017()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_017();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // The order matters: details go in before the run, and helpers come out after it.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            // The local flag keeps its initial false, so the result cannot distinguish success
            // from failure.
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // Validation runs against whatever state the inner object kept from ExecuteTestcase.
            // Calling this first means it runs without any details copied in from this wrapper.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 018, forwarding to QITestCasesV_1_3_2 in the same pattern as the other
    /// wrappers.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_018 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_018 reflectionTestObj;
        /// <summary>
        /// Reading returns the stored reference, not a copy, so edits made through it are visible
        /// to the inner object once it holds the same reference.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Replaced wholesale by ExecuteTestcase rather than appended to, so helpers from an
        /// earlier run are not merged with new ones.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_018()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_018();
            // The communication object is fetched in the constructor, so each wrapper instance
            // makes its own call.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            this.reflectionTestObj.testCase = this.testObj;
            // Exceptions from the inner run are not caught here. When one is thrown,
            // qIvalidationhelpers keeps its previous list because the next line is skipped.
            this.reflectionTestObj.ExecuteTestcase();
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            // Always false on return; the variable exists only to be returned.
            bool returnStatus = false;
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 019; the execute-then-validate sequence is carried out by the inner
    /// QITestCasesV_1_3_2 object.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_019 : iTestCase
    {
        /// <summary>
        /// This is the only link to the real test. Everything the caller observes comes from this
        /// object's properties after a run.
        /// </summary>
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_019 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        /// <summary>
        /// The getter and setter just read and write m_ObjComm, with no checks on null.
        /// </summary>
        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Public setter lets a caller supply a list before a run, but ExecuteTestcase overwrites
        /// it with the inner object's reference.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_019()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_019();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // Assigns the same reference, so the wrapper and the inner object then share one
            // TestCaseDetails instance.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Once this runs, writes through either object's list reference affect the other,
            // because both point at one list.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // No state is copied before forwarding. The inner object validates using the details
            // it received during ExecuteTestcase.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 020, structured identically to the other wrappers.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_020 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_020 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        /// <summary>
        /// Assigning ObjComm after construction replaces the fetched configuration only on this
        /// wrapper.
        /// </summary>
        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Initialisation needs no arguments, so instances can be created by a parameterless
        /// factory or by Activator-style construction.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_020()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_020();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // Nothing is validated before the copy; whatever the caller stored, including null, is
            // passed on unchanged.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // If the inner object's qIvalidationhelpers is null after its run, the wrapper's
            // property becomes null from here on.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            // Example: a passing inner run and a failing one both reach this line with
            // returnStatus still false.
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // The call is synchronous, so when this method returns, the inner validation has
            // finished.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 021, a thin adapter around the same-named class in QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_021 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_021 reflectionTestObj;
        /// <summary>
        /// Setting this alone has no effect on the inner test until ExecuteTestcase is called.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the wrapper's view of the helpers, which is the constructor's empty list before
        /// the first run and the inner list after it.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_021()
        {
            // Only the parameterless constructor of the inner class is used; no arguments from
            // this wrapper are passed in.
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_021();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // Runs on every call, so assigning new details between two ExecuteTestcase calls makes
            // the second run use them.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Read after the run so the list reflects what the inner object holds at that point.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // Any return value from the inner object is discarded here.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 022, delegating both entry points to its QITestCasesV_1_3_2 counterpart.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_022 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_022 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        /// <summary>
        /// Kept separate from reflectionTestObj; whatever configuration the inner test uses is
        /// obtained without this property.
        /// </summary>
        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// A fresh wrapper reports an empty helper list and a null testCase until a caller assigns
        /// one and runs it.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_022()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_022();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            this.reflectionTestObj.testCase = this.testObj;
            // Control returns here only after the inner run completes.
            this.reflectionTestObj.ExecuteTestcase();
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            // A false here carries no information about the inner run.
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // Calling this twice simply forwards twice; the wrapper keeps no flag recording that
            // validation already ran.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 023, one of the forwarding adapters in this namespace.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_023 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_023 reflectionTestObj;
        /// <summary>
        /// A null value is accepted and stored as is.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Its reference can change over the wrapper's life: first the constructor's list, then the
        /// inner object's list after each run.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_023()
        {
            // The inner instance exists before any property is set, so ExecuteTestcase can copy
            // details into it straight away.
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_023();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            this.reflectionTestObj.testCase = this.testObj;
            // The inner run sees only the testCase copied on the previous line. Other wrapper
            // state, such as m_ObjComm, is not transferred.
            this.reflectionTestObj.ExecuteTestcase();
            // Repeated runs reassign the same property each time, so the wrapper always ends up
            // with the inner object's most recent list.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // The outcome is left on the inner object or its shared helpers; the wrapper returns
            // false regardless.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 024, forwarding to the QITestCasesV_1_3_2 class with the matching name.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_024 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_024 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        /// <summary>
        /// Exposed so a caller can read or swap the configuration, which only affects this
        /// wrapper's own field.
        /// </summary>
        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_024()
        {
            // The target type is fixed at compile time by its full namespace, so each wrapper
            // binds to exactly one inner class.
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_024();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // Must stay before the inner ExecuteTestcase call; reversing them would run the inner
            // test with the previous details.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Example: a caller holding the old empty list from before this line keeps seeing zero
            // entries, because a different list now backs the property.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // Validation runs whether or not ExecuteTestcase has been called.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 002, built in the same forwarding pattern as the cases above.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_002 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_002 reflectionTestObj;
        /// <summary>
        /// Stored in testObj, which ExecuteTestcase copies to the inner object.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Never touched by ValidateTest, so it keeps the list adopted during the last run.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_002()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_002();
            // The configuration object is obtained even if the wrapper is never executed.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // Because the reference is shared, changes the inner run makes to the TestCaseDetails
            // object are visible through this wrapper's testCase.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // The wrapper adds no helpers of its own; the list is exactly what the inner object
            // holds.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // The wrapper passes no arguments, so the inner validation depends only on state
            // already held by the inner object.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 003, adapting the QITestCasesV_1_3_2 class of the same name.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_003 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_003 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        /// <summary>
        /// A plain pass-through to m_ObjComm with no side effects.
        /// </summary>
        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// The order of the three assignments does not matter for this class, since none reads the
        /// others.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_003()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_003();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // After this, reassigning this.testObj to a different object does not change the
            // reference the inner object already holds.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Helpers are published only after the inner run returns normally.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // Forwards with nothing before or after the call except returning the fixed false.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 004, whose real test steps live in the QITestCasesV_1_3_2 class it wraps.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_004 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_004 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        /// <summary>
        /// Values set here stay local to this wrapper, because the inner object never reads this
        /// property in the code shown.
        /// </summary>
        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// A parameterless constructor, matching how the other wrappers are created.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_004()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_004();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // Copies the details every time, so the inner object cannot hold a stale reference
            // when this wrapper has a newer one.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Replacing the list reference here means the constructor's list is only what callers
            // see before the first run.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // The inner call's result does not reach the caller.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 005, sharing the same structure as its siblings.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_005 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_005 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Exposed through qIvalidationhelpers, whose getter returns this reference directly.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_005()
        {
            // The inner object is created even if ExecuteTestcase is never called.
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_005();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // Passes the current testObj reference, null included.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // From here on, both objects report the same list.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // Validation depends on the inner object having already run, since no details are
            // supplied here.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 006, forwarding each iTestCase member to the matching QITestCasesV_1_3_2
    /// object.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_006 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_006 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Getter and setter work on _qivalidation directly, with no copying in either direction.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_006()
        {
            // This reference is never reassigned after construction.
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_006();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // The details handed over are exactly those the caller assigned through testCase.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // The list is shared, not cloned.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // Returns only after the inner validation completes, and reports false either way.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 007 in the same forwarding layout as the other wrappers.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_007 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_007 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the empty list from the constructor until the first ExecuteTestcase replaces it.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_007()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_007();
            // Stored in m_ObjComm and readable through ObjComm, but not given to the inner test
            // here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            this.reflectionTestObj.testCase = this.testObj;
            // The actual test behaviour for case 007 runs inside this call.
            this.reflectionTestObj.ExecuteTestcase();
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            // Callers get false whether or not the run above succeeded.
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // Uses the inner object's own state from the last run.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 008, adapting the QITestCasesV_1_3_2 class of the same name.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_008 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_008 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// After a run, this field refers to the same list as the inner object's
        /// qIvalidationhelpers.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_008()
        {
            // Only the same-named inner class is created; other cases are not touched.
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_008();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // Sharing this reference lets the inner run read the caller's details without copying
            // them.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // Reads the inner property once, right after the run.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // Results of the validation stay with the inner object or its shared helpers.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
    /// <summary>
    /// Wrapper for case 009, forwarding to its counterpart in the same pattern.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_009 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_009 reflectionTestObj;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            set
            {
                this.testObj = value;
            }
            get
            {
                return this.testObj;
            }
        }

        public QI_TesterCommCfg ObjComm {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Stays the wrapper's own list until the first run adopts the inner object's list.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_009()
        {
            // Constructed here so that ExecuteTestcase and ValidateTest can both use it without a
            // null check.
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_009();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool returnStatus = false;
            // The details must be in place on the inner object before the next line runs it.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // A second ExecuteTestcase call reads the property again, so the wrapper follows any
            // list the inner object swaps in.
            this._qivalidation = this.reflectionTestObj.qIvalidationhelpers;
            return returnStatus;
        }
        public bool ValidateTest()
        {
            bool returnStatus = false;
            // The inner result is ignored, so this method returns false in every case.
            this.reflectionTestObj.ValidateTest();
            return returnStatus;
        }
    }
}
