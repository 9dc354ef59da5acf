/*
 * Defines test-case classes that implement iTestCase by forwarding each call to the class of the
 * same name in the QITestCasesV_1_3_2 namespace. Each wrapper's constructor builds its inner
 * object, an empty validation list and a tester communication object. A caller sets testCase and
 * then calls ExecuteTestcase. That method hands the details to the inner object, runs it and takes
 * over the inner object's validation list. ValidateTest then runs the inner object's own
 * validation on the state left by that run. The classes share no state with one another, and each
 * wrapper keeps its own inner instance.
 */
using System.Collections.Generic;
using TelroTra;
using System.Windows.Forms;
using QiDataResultsModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    #region  6.2.20 PTX Pwr OVP BPP 2 - Over Voltage Protection 
    /// <summary>
    /// Stands in for the inner class of the same name. Every member either holds state for the
    /// caller or passes a call straight through to reflectionTestObj.
    /// </summary>
    public class TD_6_2_20_PTX_POW_OVP_BPP_2_OverVoltage_Protection : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and kept for the object's life. Repeated ExecuteTestcase
        /// calls therefore reuse the same inner instance and any state it carries between runs.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_20_PTX_POW_OVP_BPP_2_OverVoltage_Protection ?reflectionTestObj;
        /// <summary>
        /// Filled from GetTesterCommCfgObject(false) in the constructor. It is read only through
        /// this wrapper's ObjComm property.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Stays null until a caller assigns testCase. ExecuteTestcase copies this reference into
        /// the inner object, so it must be set before that call.
        /// </summary>
        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper>? _qivalidation = null;
        public TestCaseDetails testCase
        {
            // The null-forgiving operator only silences the compiler warning. Reading this before
            // any assignment still yields null.
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            // Before ExecuteTestcase this returns the empty list built in the constructor.
            // Afterwards it returns the list taken from the inner object.
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }
        public TD_6_2_20_PTX_POW_OVP_BPP_2_OverVoltage_Protection()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_20_PTX_POW_OVP_BPP_2_OverVoltage_Protection();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Order matters here. The details go in before the inner run, and the list is read only
        /// after it, so this wrapper sees the results of this run rather than those of an earlier
        /// one.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            // This assigns a reference, so any list the caller set through qIvalidationhelpers
            // beforehand is replaced, not merged.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        /// <summary>
        /// Acts on whatever the inner object gathered during its last ExecuteTestcase. This wrapper
        /// adds no checks of its own.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }

    #endregion
   

    #region 6.2.21 TD_6_2_21_PTX_POW_OVP_EPP_2_OverVoltage_Protection
    /// <summary>
    /// Follows the same forwarding pattern as the class above, bound to the inner TD_6_2_21 type.
    /// Only the type of reflectionTestObj differs.
    /// </summary>
    public class TD_6_2_21_PTX_POW_OVP_EPP_2_OverVoltage_Protection : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_21_PTX_POW_OVP_EPP_2_OverVoltage_Protection ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        /// <summary>
        /// Unlike the matching field of the class above, this one has no ? annotation, which
        /// changes only compiler nullability warnings. At run time the field starts null until the
        /// constructor fills it.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }
        public TD_6_2_21_PTX_POW_OVP_EPP_2_OverVoltage_Protection()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_21_PTX_POW_OVP_EPP_2_OverVoltage_Protection();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // If testCase was never set, the null-forgiving operator lets a null reference reach
            // the inner object. How the run then behaves depends on the inner class.
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            // A second ExecuteTestcase call repeats the whole sequence and again replaces this
            // field with the inner object's current list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.18 TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power 
    /// <summary>
    /// Wraps the inner TD_6_2_18 type the same way. A caller uses it through iTestCase while the
    /// work happens in the inner object.
    /// </summary>
    public class TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power : iTestCase
    {
        /// <summary>
        /// Has no access modifier, so it is private by C# default and reachable only through the
        /// forwarding methods.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }       
        public TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power();
            // Passes false as-is to GetTesterCommCfgObject. Every wrapper in this namespace makes
            // the same call when it is built.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        /// <summary>
        /// Nothing here catches exceptions, so any exception thrown by the inner validation reaches
        /// the caller unchanged.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.17 MP_TX_PERF_POWGUARANT_15W_TC2
    /// <summary>
    /// Forwards to the inner TD_6_2_17 type with the same member layout as the wrappers above.
    /// </summary>
    public class TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2 : iTestCase
    {
        /// <summary>
        /// Constructing this wrapper also runs the inner type's constructor, because the instance
        /// is created eagerly rather than on first use.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2 ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }

        public TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // This empty list is a placeholder until the first run. Code that reads
            // qIvalidationhelpers earlier sees zero entries, not null.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            // The call is synchronous, so the next line reads the list only after the inner
            // ExecuteTestcase has returned.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion


    #region 6.2.16 MP_TX_PERF_POWGUARANT_12W_TC1
    /// <summary>
    /// Forwards to the inner TD_6_2_16 type.
    /// </summary>
    public class TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1 : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1 ?reflectionTestObj;
        /// <summary>
        /// Can be replaced through ObjComm after construction. The replacement changes only what
        /// that property returns.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }

        public TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // TestCaseDetails is a reference type here, since it is assigned null. Changes the
            // inner object makes to that instance are therefore visible through this wrapper's
            // testCase as well.
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        /// <summary>
        /// Uses the same inner instance that ExecuteTestcase ran. That is why both methods go
        /// through the single reflectionTestObj field.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.15 MP_TX_PERF_POWGUARANT_15W_TC1
    /// <summary>
    /// Forwards to the inner TD_6_2_15 type.
    /// </summary>
    public class TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1 : iTestCase
    {
        /// <summary>
        /// Each wrapper owns its own inner instance, so two objects of this type run independently
        /// of each other.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1 ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }

        public TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Exceptions from the inner run propagate out of this method. When one does, the
        /// assignment to _qivalidation is skipped and the previous list stays in place.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.14 MP_TX_PERF_POWGUARANT_8W_TC1
    /// <summary>
    /// Forwards to the inner TD_6_2_14 type.
    /// </summary>
    public class TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1 : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1 ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            // A list set here lasts only until the next ExecuteTestcase, which overwrites the
            // field.
            set { _qivalidation = value; }
        }

        public TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        /// <summary>
        /// Called before ExecuteTestcase, the inner object has not yet received this wrapper's
        /// testCase, because only ExecuteTestcase copies it across.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.13 Guaranteed Load Power_23f
    /// <summary>
    /// Forwards to the inner TD_6_2_13 type. Execution and validation follow the same two-step
    /// sequence as the wrappers above.
    /// </summary>
    public class TD_6_2_13_Guaranteed_Load_Power_23f : iTestCase
    {
        /// <summary>
        /// Typed as the inner class of the same name, so this wrapper is tied to that class.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_13_Guaranteed_Load_Power_23f ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }

        public TD_6_2_13_Guaranteed_Load_Power_23f()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_13_Guaranteed_Load_Power_23f();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            // Only the details, the run and the returned list cross between the wrapper and the
            // inner object. Nothing else is exchanged.
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.11 Guaranteed Load Power_23d_2
    /// <summary>
    /// Forwards to the inner TD_6_2_11 type.
    /// </summary>
    public class TD_6_2_11_Guaranteed_Load_Power_23d_2 : iTestCase
    {
        /// <summary>
        /// Declared with a nullable annotation but assigned in the constructor, so by the time any
        /// public method runs it holds an instance.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_11_Guaranteed_Load_Power_23d_2 ?reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }

        public TD_6_2_11_Guaranteed_Load_Power_23d_2()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_11_Guaranteed_Load_Power_23d_2();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            // The inner object reads its configuration from the testCase handed over on the line
            // above.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.12 Guaranteed Load Power_23e
    /// <summary>
    /// Forwards to the inner TD_6_2_12 type.
    /// </summary>
    public class TD_6_2_12_Guaranteed_Load_Power_23e : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_12_Guaranteed_Load_Power_23e ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }

        public TD_6_2_12_Guaranteed_Load_Power_23e()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_12_Guaranteed_Load_Power_23e();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // Setting the details again on every call lets a caller change testCase between runs
            // and have the next run use the new value.
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        /// <summary>
        /// Performs no state change of its own. Its effect lies entirely in the inner object's
        /// ValidateTest.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.10 Guaranteed Load Power_23d_1
    /// <summary>
    /// Forwards to the inner TD_6_2_10 type.
    /// </summary>
    public class TD_6_2_10_Guaranteed_Load_Power_23d_1: iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_10_Guaranteed_Load_Power_23d_1 ?reflectionTestObj;

        /// <summary>
        /// The only communication field in this namespace marked nullable. The ObjComm getter still
        /// returns it with the null-forgiving operator, so callers see a non-nullable type.
        /// </summary>
        private QI_TesterCommCfg? m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }
        public TD_6_2_10_Guaranteed_Load_Power_23d_1()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_10_Guaranteed_Load_Power_23d_1();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            // From here on, qIvalidationhelpers reports the inner object's entries for this test
            // case.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion


    #region 6.2.9 Guaranteed Load Power_23c
    /// <summary>
    /// Forwards to the inner TD_6_2_9 type.
    /// </summary>
    public class TD_6_2_9_Guaranteed_Load_Power_23c : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_9_Guaranteed_Load_Power_23c ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }
        public TD_6_2_9_Guaranteed_Load_Power_23c()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_9_Guaranteed_Load_Power_23c();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting from an empty list rather than null lets callers enumerate
            // qIvalidationhelpers safely even before the first run.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        /// <summary>
        /// Should follow ExecuteTestcase so that the inner object has results to validate.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.8 Guaranteed Load Power_23b
    /// <summary>
    /// Forwards to the inner TD_6_2_8 type.
    /// </summary>
    public class TD_6_2_8_Guaranteed_Load_Power_23b : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_8_Guaranteed_Load_Power_23b ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }
        public TD_6_2_8_Guaranteed_Load_Power_23b()
        {
            // Each new wrapper gets a fresh inner object, so results from another wrapper instance
            // never leak into this one.
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_8_Guaranteed_Load_Power_23b();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            // The inner run is where the test work happens. This line is the only point at which
            // that work is triggered.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.7 Guaranteed Load Power_23a
    /// <summary>
    /// Forwards to the inner TD_6_2_7 type.
    /// </summary>
    public class TD_6_2_7_Guaranteed_Load_Power_23a : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_7_Guaranteed_Load_Power_23a ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }
        public TD_6_2_7_Guaranteed_Load_Power_23a()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_7_Guaranteed_Load_Power_23a();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // Assigning through the inner property rather than a constructor argument is what lets
            // the same inner instance serve several runs with different details.
            reflectionTestObj!.testCase = testObj!;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.5 MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control 
    /// <summary>
    /// Forwards to the inner TD_6_2_5 type.
    /// </summary>
    public class TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }
        
        public TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            // Between this line and the next, the wrapper's own list still holds the value from
            // before the run.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.6 MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control 
    /// <summary>
    /// Forwards to the inner TD_6_2_6 type.
    /// </summary>
    public class TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }

        public TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            // Control returns here only after the inner run finishes, and the list is read at that
            // point.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.4 Power_Control 
    /// <summary>
    /// Forwards to the inner TD_6_2_4 type.
    /// </summary>
    public class TD_6_2_4_Power_Control : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_4_Power_Control ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }
        public TD_6_2_4_Power_Control()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_4_Power_Control();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            // Runs the inner test using the details copied in just before.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion

    #region 6.2.3 Power_Control 
    /// <summary>
    /// Forwards to the inner TD_6_2_3 type, the last wrapper in this namespace.
    /// </summary>
    public class TD_6_2_3_Power_Control : iTestCase
    {
        QITestCasesV_1_3_2.TD_6_2_3_Power_Control ?reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails ?testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj!; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm!; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation!; }
            set { _qivalidation = value; }
        }        
        public TD_6_2_3_Power_Control()
        {
            this.reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_3_Power_Control();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            reflectionTestObj!.testCase = testObj!;
            // The same execute-then-collect order as every wrapper above. Reordering these lines
            // would leave _qivalidation holding results from the previous run or the constructor's
            // empty list.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retValue;
        }
        public bool ValidateTest()
        {
            bool retValue = false;
            // Validates whatever the inner object recorded during its most recent ExecuteTestcase.
            reflectionTestObj!.ValidateTest();
            return retValue;
        }
    }
    #endregion
}
