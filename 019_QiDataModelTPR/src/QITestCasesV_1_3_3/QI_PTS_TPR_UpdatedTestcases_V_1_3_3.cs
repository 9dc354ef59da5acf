/*
 * Eighteen classes, numbered 031 through 048, implement iTestCase by handing all work to the class
 * of the same name in the QITestCasesV_1_3_2 namespace. Each constructor builds one inner
 * instance, fetches a QI_TesterCommCfg through GetTesterCommCfgObject(false) and starts with an
 * empty validation list. ExecuteTestcase passes the current testCase to the inner object, runs it,
 * then adopts the inner object's qIvalidationhelpers as its own. ValidateTest only calls the inner
 * ValidateTest. Callers must set testCase before ExecuteTestcase, and must run ExecuteTestcase
 * before reading the helpers. Both methods return a local that stays false.
 */
using System.Net.Sockets;
using System.Collections.Generic;

using System.Net.NetworkInformation;


using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;
using TelroTra;
using QiDataModelTPR.QITestCasesV_1_3_3;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    /// <summary>
    /// Wraps the same-named QITestCasesV_1_3_2 class. Every member either holds state for that
    /// inner object or passes a call through to it.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_031 : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and reused by every later Execute and Validate call, so
        /// any state the inner object keeps between calls carries over.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_031 reflectionTestObj;
        /// <summary>
        /// Set by the constructor. No code here gives it to the inner object, so replacing it
        /// through ObjComm changes only this wrapper's property.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The value is read only when ExecuteTestcase runs. Setting it afterwards does not reach
        /// the inner object until the next ExecuteTestcase.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Before ExecuteTestcase this returns the empty list made in the constructor. Afterwards
        /// it returns the list taken from the inner object. A list assigned here before execution
        /// is replaced.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_031()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_031();
            // The false argument is passed on unchanged, and its meaning lies inside
            // GetTesterCommCfgObject.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        /// <summary>
        /// The steps run in a fixed order. The testCase goes over first, because the inner run uses
        /// its own testCase. Then the run happens. The helper list is fetched last, so it holds
        /// what that run recorded.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This replaces any list set on the wrapper earlier with whatever the inner
            // qIvalidationhelpers property returns at this moment.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            // Nothing assigns retval after its initializer, so this returns false whether the
            // inner run passed or not. Results must be read from qIvalidationhelpers.
            return retval;
        }

        public bool ValidateTest()
        {
            // The inner ValidateTest return value is not captured, so this method gives back false
            // regardless of what validation found.
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Same pass-through shape as the 031 wrapper, aimed at the inner ILL_032 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_032 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_032 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_032()
        {
            // Built before anything else in the constructor. No other code here assigns this
            // field, so the pass-through methods always reach this one instance.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_032();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // If testCase was never set, testObj still holds null from its initializer, and null
            // is what the inner object receives.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Repeated ExecuteTestcase calls swap the list again each time, so the property
            // reflects only the most recent inner run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            // Returns false whatever the inner validation decided.
            return retval;
        }
    }

    /// <summary>
    /// Same pass-through wrapper for the inner ILL_033 class. The inner object is created per
    /// wrapper instance, so two wrappers never share one.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_033 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_033 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_033()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_033();
            // Called once per construction. Any later change made through the ObjComm setter
            // replaces this value on the wrapper only.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Must precede the inner ExecuteTestcase call. Reversing these two lines would run the
            // inner test with whatever testCase it held before.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            // Callers wanting a verdict must look at qIvalidationhelpers, because this value is
            // fixed at false.
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_034 class, with the same call order as the 031
    /// wrapper.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_034 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_034 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_034()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_034();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting with an empty list rather than null lets callers enumerate
            // qIvalidationhelpers even before ExecuteTestcase has run.
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Reading the helpers before the run would capture the list as it stood before the
            // test executed, so this line stays after the call above.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        /// <summary>
        /// Calling this before ExecuteTestcase means this wrapper has not yet passed any testCase
        /// to the inner object.
        /// </summary>
        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_035 class. It has no logic of its own beyond copying
    /// testCase in and the helper list out.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_035 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_035 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_035()
        {
            // The inner type is named with its full namespace because this namespace declares a
            // class of the same name.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_035();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Passes the reference held at call time. A later assignment to testCase on this
            // wrapper does not update the inner object until the next run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            // Always false here. Any failure the inner ValidateTest signals through its return
            // value is lost.
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_036 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_036 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_036 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_036()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_036();
            // Fetched even though ExecuteTestcase and ValidateTest never use it. It only backs the
            // ObjComm property.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Taking the list after the run means callers see the inner object's results through
            // this wrapper without calling the inner object directly.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            // The inner ValidateTest call is the only work done here. No testCase is passed first,
            // so it relies on a previous ExecuteTestcase.
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_037 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_037 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_037 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_037()
        {
            // One inner object per wrapper. Running the same wrapper again reuses it instead of
            // creating a fresh one.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_037();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // A null testObj is passed unchanged, because there is no check before the handoff.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            // Fixed at false, so a caller cannot use this return value to tell a passing run from
            // a failing one.
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_038 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_038 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_038 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_038()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_038();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Replaced by the inner object's list during ExecuteTestcase, so entries added to this
            // initial list before a run are not kept on the wrapper.
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Pulled only after the inner run returns. If that run throws, this line is skipped
            // and the previous list stays in place.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_039 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_039 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_039 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_039()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_039();
            // The returned configuration is stored but never passed to the inner object by this
            // class.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // This handoff happens on every ExecuteTestcase call, so the inner object always gets
            // the wrapper's current testCase.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            // Returns false regardless. The inner validation outcome is not carried back.
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_040 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_040 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_040 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_040()
        {
            // Constructing the wrapper also constructs the inner object, so any setup in the inner
            // constructor runs here too.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_040();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this line the wrapper exposes the inner object's list reference as returned by
            // its getter.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_041 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_041 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_041 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_041()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_041();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            // Any exception thrown by the inner run is not caught here, and it propagates to
            // whoever called ExecuteTestcase.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            // False on every path, because retval is not reassigned.
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_042 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_042 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_042 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_042()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_042();
            // The configuration is obtained per wrapper instance, once for each construction.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The list is fetched again on each run, so earlier results held by a caller are not
            // merged with new ones.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_043 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_043 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_043 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_043()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_043();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // testCase must be assigned on this wrapper beforehand. Otherwise the inner object
            // receives the null held since construction.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            // Callers should treat this false as carrying no information about the validation
            // result.
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_044 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_044 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_044 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_044()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_044();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This line runs only if the inner call above returns normally.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_045 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_045 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_045 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_045()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_045();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Whatever the inner getter returns becomes this wrapper's qIvalidationhelpers,
            // including null if that is what it returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_046 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_046 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_046 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_046()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_046();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Handing over the details just before the run keeps the inner object in step with the
            // wrapper's testCase for that run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_047 class.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_047 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_047 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_047()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_047();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Run results become visible through qIvalidationhelpers only after this assignment.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Pass-through wrapper for the inner ILL_048 class, the last in this namespace. It uses the
    /// same construct, execute and validate order as the others.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_048 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_048 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_048()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_048();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();        
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this line, the qIvalidationhelpers property reports the inner run's helpers
            // rather than the constructor's empty list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            //This might be a task to report the pass/fail
            reflectionTestObj.ValidateTest();
            // Returns false whatever the inner ValidateTest reported.
            return retval;
        }
    }
}
