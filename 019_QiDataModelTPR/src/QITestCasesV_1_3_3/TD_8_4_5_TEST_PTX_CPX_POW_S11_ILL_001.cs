/*
 * Eight TD 8.4.5 test cases, ILL_001 to ILL_008, none with test logic of its own. Each builds the
 * same-named class from the QITestCasesV_1_3_2 namespace and forwards ExecuteTestcase and
 * ValidateTest to it. The caller sets testCase and then calls ExecuteTestcase, which hands that
 * TestCaseDetails to the delegate and adopts the delegate's list of captured validation helpers.
 * ValidateTest then lets the delegate grade the run, so results appear in the shared
 * testCase.TestResultObject. No wrapper passes its ObjComm to its delegate.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    using global::QiDataResultsModel;
    using System.Collections.Generic;

    //TD.8.4.5 in v1.3.3
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_001 : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and kept for the wrapper's lifetime, so every run of
        /// this instance goes through the same delegate object.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_001 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds an empty list until the first ExecuteTestcase, which replaces it with the
        /// delegate's list reference.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_001();
            // Callers can reach this object through ObjComm, but the delegate never receives it
            // from this class.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            // Whatever testCase holds at this point, null included, is what the delegate runs
            // with. It must be set before this call.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The two objects share this list reference. Anything the delegate adds to that list
            // later is visible here without another assignment.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            // If this runs before ExecuteTestcase, the delegate has not yet been given this
            // wrapper's testCase.
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }

    //TD.8.4.5 in v1.3.3
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_002 : iTestCase
    {
        /// <summary>
        /// Maps to the v1.3.2 ILL_002 class and follows the same set-testCase, execute, validate
        /// order as ILL_001.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_002 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_002()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            // Forwarding testCase here is the only link between this wrapper's TestCaseDetails and
            // the delegate.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            // The delegate's return value is discarded. Read the outcome from
            // testCase.TestResultObject.
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }

    //TD.8.4.5 in v1.3.3
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_003 : iTestCase
    {
        /// <summary>
        /// Maps to the v1.3.2 ILL_003 class.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_003 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_003()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_003();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this line, qIvalidationhelpers reports the delegate's captured data, not the
            // list made in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }

    //TD.8.4.5 in v1.3.3
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_004 : iTestCase
    {
        /// <summary>
        /// Maps to the v1.3.2 ILL_004 class.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_004 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_004()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_004();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }

    //TD.8.4.5 in v1.3.3
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_005 : iTestCase
    {
        /// <summary>
        /// Maps to the v1.3.2 ILL_005 class.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_005 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_005()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_005();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the delegate's list in the same way as the wrappers above.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }

    //TD.8.4.5 in v1.3.3
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_006 : iTestCase
    {
        /// <summary>
        /// Maps to the v1.3.2 ILL_006 class.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_006 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_006()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_006();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }

    //TD.8.4.5 in v1.3.3
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_007 : iTestCase
    {
        /// <summary>
        /// Maps to the v1.3.2 ILL_007 class.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_007 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_007()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_007();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }

    //TD.8.4.5 in v1.3.3
    public class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_008 : iTestCase
    {
        /// <summary>
        /// Maps to the v1.3.2 ILL_008 class, the last of the eight wrappers.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_008 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_008()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_008();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            // As in every wrapper here, validation happens entirely inside the delegate, against
            // the TestCaseDetails given in ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }
}
