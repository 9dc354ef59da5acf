/*
 * Adapts eighteen test cases from the QITestCasesV_1_3_2 namespace to the iTestCase interface in
 * QITestCasesV_1_3_3. Each class here owns one instance of the same-named older class and forwards
 * its work to it. The constructor builds that inner object, takes a tester communication config
 * from QI_TesterCommCfg.GetTesterCommCfgObject(false) and starts with an empty validation list. A
 * caller sets testCase and then calls ExecuteTestcase, which hands testCase to the inner object,
 * runs it and adopts the inner object's validation helpers; ValidateTest then asks the inner
 * object to validate. Both methods return a local result that stays false, so outcomes travel
 * through qIvalidationhelpers.
 */
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    /// <summary>
    /// Forwards execution and validation to one QITestCasesV_1_3_2
    /// TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_025, created in the constructor and kept for the lifetime
    /// of this wrapper.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_025 : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so repeated ExecuteTestcase calls
        /// run against the same inner instance and any state it keeps between runs.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_025 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Read only when ExecuteTestcase runs, so it must be assigned before that call; a later
        /// change reaches the inner object only on the next ExecuteTestcase.
        /// </summary>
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

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_025()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_025();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            // Nothing below reassigns this, so the method returns false whether or not the inner
            // run succeeds; qIvalidationhelpers carries what the run produced.
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Read after the inner run so the list reflects that run; if the inner object returns
            // null, this wrapper's list becomes null as well.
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
    /// Same delegating shape as the classes around it, bound to the _026 case from
    /// QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_026 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_026 reflectionTestObj;
        /// <summary>
        /// Holds the object returned by GetTesterCommCfgObject(false) in the constructor;
        /// ExecuteTestcase and ValidateTest pass only testCase to the inner object.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// Each instance makes its own inner test object and its own empty validation list, while
        /// the tester config comes from the static factory call.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_026()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_026();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // testCase is not passed on here, so validation works with whatever testCase the inner
            // object received in the last ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return result;
        }
    }
    /// <summary>
    /// Wraps the _027 case from QITestCasesV_1_3_2 behind the iTestCase members of this namespace.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_027 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_027 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Starts null, but the constructor replaces it with an empty list, so before the first
        /// ExecuteTestcase the getter returns an empty list rather than null.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// A list assigned through this setter lasts only until the next ExecuteTestcase, which
        /// overwrites the field with the inner object's list.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_027()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_027();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Must come before the inner ExecuteTestcase so that the inner run sees the current
            // test case details.
            reflectionTestObj.testCase = testObj;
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
    /// Delegating wrapper for the _028 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// GetTesterCommCfgObject runs once for each wrapper built, with false as its argument in
        /// every class of this file.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Reading the helpers after the run matters: moving this line above the inner
            // ExecuteTestcase would keep the list from before the run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            // Any result from the inner ValidateTest is not kept; this method returns this false
            // in every case.
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }
    /// <summary>
    /// Delegating wrapper for the _029 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Defaults to null, and the wrapper neither checks it nor builds one, so a caller that
        /// skips the setter hands null to the inner object.
        /// </summary>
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

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            // The order here is fixed: assign testCase, run the inner case, then collect its
            // helpers.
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
    /// Delegating wrapper for the _030 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030 : iTestCase
    {
        /// <summary>
        /// Written with the full namespace because a class of the same name exists in this
        /// namespace; the short name would refer to this wrapper type.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        /// <summary>
        /// Example: setting testCase to details A, calling ExecuteTestcase, then setting testCase
        /// to B and calling this validates against A, because only ExecuteTestcase forwards
        /// testCase.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }
    /// <summary>
    /// Delegating wrapper for the _031 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_031 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_031 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// Example: after two ExecuteTestcase calls in a row, the getter returns the list from the
        /// second run only, since each run overwrites the field instead of appending to it.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_031()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_031();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes through the inner object; the returned false is not a measure of the run.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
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
    /// Delegating wrapper for the _032 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_032 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_032 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// Builds the inner object before anything else, so testCase, ExecuteTestcase and
        /// ValidateTest always find it already set.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_032()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_032();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Called without handing over testCase or helpers; the inner object uses the state
            // left by the preceding ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return result;
        }
    }
    /// <summary>
    /// Delegating wrapper for the _033 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_033 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_033 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// Exposes the field that ExecuteTestcase fills from the inner object; before any run it
        /// holds the constructor's empty list.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_033()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_033();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Takes the inner object's list as a whole rather than adding to the existing field,
            // so earlier contents of this wrapper's list do not carry over.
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
    /// Delegating wrapper for the _034 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_034 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_034 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// The inner object, not this wrapper, produces the entries; this property only passes
        /// along what the last ExecuteTestcase collected.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_034()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_034();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// A caller that needs to know how the case went reads qIvalidationhelpers after this
        /// returns.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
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
    /// Delegating wrapper for the _035 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_035 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_035 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The same details object is handed to the inner case at each ExecuteTestcase, so setting
        /// it once covers repeated runs.
        /// </summary>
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

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_035()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_035();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Copied in at call time, so testCase set by another thread during the run does not
            // reach the inner object until the next call.
            reflectionTestObj.testCase = testObj;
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
    /// Delegating wrapper for the _036 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_036 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_036 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Replacing this after construction changes only what the getter returns; the methods
        /// below do not read it.
        /// </summary>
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

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_036()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_036();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        /// <summary>
        /// Forwarding validation only; the inner object is the one that holds the test case and the
        /// helpers it works on.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }
    /// <summary>
    /// Delegating wrapper for the _037 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_037 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_037 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// The field initialisers run first, setting nulls that this body then replaces with the
        /// inner object, the tester config and an empty list.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_037()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_037();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this line, the inner object's list and this wrapper's field are the same value
            // the inner getter returned.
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
    /// Delegating wrapper for the _038 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_038 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_038 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Kept only so it can be forwarded; the wrapper reads none of its contents.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_038()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_038();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        /// <summary>
        /// Validation and its return value are handled as in every other class in this file: the
        /// inner call runs, and the local false comes back.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }
    /// <summary>
    /// Delegating wrapper for the _039 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_039 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_039 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// Constructing a wrapper always constructs the inner case too, even if ExecuteTestcase is
        /// never called.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_039()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_039();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            // Runs the inner case with the testCase just assigned; the helpers are read on the
            // next line.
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
    /// Delegating wrapper for the _040 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_040 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_040 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// Returns null after ExecuteTestcase if the inner object's list was null, so callers that
        /// iterate it check for null first.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_040()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_040();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            // Stays false even when the inner validation is called, since nothing assigns it.
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
    }
    /// <summary>
    /// Delegating wrapper for the _041 case from QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_041 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_041 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The getter returns the instance taken from GetTesterCommCfgObject(false), or whatever a
        /// caller last assigned.
        /// </summary>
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

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_041()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_041();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The wrapper's list is whatever the inner case holds after its run, so inspecting
            // this property reports that run's validation entries.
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
    /// Declared after _041 but built the same way: delegates to the _014 case from
    /// QITestCasesV_1_3_2.
    /// </summary>
    public class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_014 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_014 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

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
        /// <summary>
        /// Empty from construction until ExecuteTestcase replaces it with the inner _014 case's
        /// list.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_014()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_014();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Forwards the details before the run so the _014 case executes against them.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Any result from the inner _014 validation is not returned; callers get the local
            // false.
            reflectionTestObj.ValidateTest();
            return result;
        }
    }
}
