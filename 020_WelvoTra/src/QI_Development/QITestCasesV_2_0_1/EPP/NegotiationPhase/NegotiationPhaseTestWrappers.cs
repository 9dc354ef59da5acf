/*
 * Thirteen wrapper classes let the runner drive test classes of the same names from the
 * QITestCasesV_133 negotiation-phase namespace without containing any test logic themselves. Each
 * constructor builds the inner test object, fetches a communication configuration and an empty
 * validation list, and sets the static ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck flag
 * to true; three wrappers also set the static MPP_Helper.isMultipleCondition flag to true. The
 * expected order is: assign testCase, call ExecuteTestcase, which copies the details inward, runs
 * the inner test and adopts its validation list, then call ValidateTest. ValidateTest hands the
 * details, the inner object and that list to ModuleHelperTPT before the inner validation runs,
 * while updateValidationHelper forwards group messages along with both lists.
 */
namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.EPP.NegotiationPhase
{
    /// <summary>
    /// Holds the test details, a communication configuration and a validation list of its own, and
    /// delegates every test action to the inner object of the matching QITestCasesV_133 type.
    /// </summary>
    public class TD_8_3_10_TEST_PRX_CPX_NEG_S07_RES_001 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Created once in the constructor and reused by every Execute and Validate call on this
        /// wrapper, so it is non-null for the wrapper's whole life.
        /// </summary>
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_10_TEST_PRX_CPX_NEG_S07_RES_001 reflectionTestObj;
        #region "Interface Impl"

        /// <summary>
        /// Null only until the constructor assigns it through the ObjComm setter.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Stays null until the runner assigns testCase; a null value is passed on unchanged to the
        /// inner object and to ModuleHelperTPT.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Starts as an empty list from the constructor. After ExecuteTestcase it refers to the
        /// very list object held by the inner test, not a copy, so additions made through either
        /// reference are seen by both.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        /// <summary>
        /// Because negPhaseCheck is static, merely constructing this wrapper turns the flag on for
        /// the whole process, and nothing in this class turns it off again.
        /// </summary>
        public TD_8_3_10_TEST_PRX_CPX_NEG_S07_RES_001()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_10_TEST_PRX_CPX_NEG_S07_RES_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The inner object has no other link to this wrapper's testObj, so the details must be
            // copied in before the inner run; if testCase was never set, the inner test receives
            // null.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This is a reference assignment. The empty list made in the constructor is dropped,
            // and the wrapper now shares the inner object's list, so whatever the inner run
            // recorded is visible through qIvalidationhelpers.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // The helper gets the details, the inner object typed as iTestCase and the current
            // list. It runs before the inner ValidateTest, so anything it sets on the inner object
            // is already in place when validation starts.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // Passes the incoming group messages with the wrapper list and the inner list. After
            // ExecuteTestcase these two arguments are the same object; before it they are
            // different lists, and the wrapper's one is empty.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Uses the same delegation pattern for the S07 RPR_001 case: nothing here inspects results, it
    /// only forwards calls.
    /// </summary>
    public class TD_8_3_11_TEST_PRX_CPX_NEG_S07_RPR_001 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Typed to the concrete inner class rather than to an interface, so testCase,
        /// qIvalidationhelpers, ExecuteTestcase and ValidateTest are resolved against that class.
        /// </summary>
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_11_TEST_PRX_CPX_NEG_S07_RPR_001 reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        /// <summary>
        /// Assigning through this setter replaces the list reference outright, and a later
        /// ExecuteTestcase overwrites that assignment with the inner object's list.
        /// </summary>
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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
        #endregion
        /// <summary>
        /// Every wrapper in this namespace calls the static factory with false; the constructor
        /// takes no parameters, so it requests its own configuration object instead of receiving
        /// one.
        /// </summary>
        public TD_8_3_11_TEST_PRX_CPX_NEG_S07_RPR_001()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_11_TEST_PRX_CPX_NEG_S07_RPR_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The copy happens on every execution, so a testCase changed between runs reaches the
            // inner object on the next run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // If the inner run left its list null, the wrapper list becomes null too, and a later
            // ValidateTest or updateValidationHelper passes null to ModuleHelperTPT.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Calling ValidateTest before ExecuteTestcase passes the constructor's empty list here
            // rather than the inner results.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // The third argument is read from the inner object at call time, so it reflects any
            // list the inner test has swapped in since ExecuteTestcase.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S07 SRQ_001 case; its constructor matches the RES and RPR wrappers and
    /// leaves MPP_Helper.isMultipleCondition untouched.
    /// </summary>
    public class TD_8_3_12_TEST_PRX_CPX_NEG_S07_SRQ_001 : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_12_TEST_PRX_CPX_NEG_S07_SRQ_001 reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Has no access modifier, so it is private by C# default; the public qIvalidationhelpers
        /// property is its only outside access.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        /// <summary>
        /// Performs four steps in this order: inner object, communication configuration, a fresh
        /// empty list, then the phase flag. Creating the list here means even a ValidateTest with
        /// no prior execution gets a non-null list.
        /// </summary>
        public TD_8_3_12_TEST_PRX_CPX_NEG_S07_SRQ_001()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_12_TEST_PRX_CPX_NEG_S07_SRQ_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            // The inner ExecuteTestcase return value is discarded; results come back only through
            // the inner qIvalidationhelpers read on the next line.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Reads testObj from this wrapper's own field, not from the inner object, so the two
            // hold the same details only if ExecuteTestcase ran after the last testCase
            // assignment.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            // The inner ValidateTest return value is not used either.
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // Creates or replaces no list; it only hands existing references to ModuleHelperTPT.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S07 SRQ case with no numeric suffix. Unlike its SRQ_001 neighbour, it also
    /// sets a second static flag when constructed.
    /// </summary>
    public class TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        public TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ()
        {
            // The inner object is built first, so any value its own constructor may give
            // negPhaseCheck or isMultipleCondition is replaced by the assignments below.
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            // One of three wrappers here that sets MPP_Helper.isMultipleCondition. The flag is
            // static and nothing in this namespace clears it, so it stays true for any test
            // constructed later in the same process, including wrappers that never set it.
            MPP_Helper.isMultipleCondition = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this line, qIvalidationhelpers on the wrapper and on the inner object return
            // one list instance.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Since the constructor already set isMultipleCondition, both this helper call and the
            // inner validation run with that flag true.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // Uses the same forwarding as the other wrappers; this wrapper's extra flag does not
            // change the arguments passed.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S07 TIM_002 case, forwarding to its QITestCasesV_133 counterpart with the
    /// standard negotiation-phase setup.
    /// </summary>
    public class TD_8_3_14_TEST_PRX_CPX_NEG_S07_TIM_002 : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_14_TEST_PRX_CPX_NEG_S07_TIM_002 reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Whichever ExecuteTestcase call ran last decides which list this field points to, so a
        /// wrapper run more than once ends up sharing the list from its latest run.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        /// <summary>
        /// Sets up everything a run needs, so the wrapper can be created with new and used once
        /// testCase is assigned.
        /// </summary>
        public TD_8_3_14_TEST_PRX_CPX_NEG_S07_TIM_002()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_14_TEST_PRX_CPX_NEG_S07_TIM_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Skipping this assignment would leave the inner test with whatever details it held
            // before, or null on a first run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Passes the inner object as iTestCase, the interface through which the runner also
            // sees this wrapper.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // Gives the group messages to the helper along with both list references; any change
            // the helper makes to a shared list is visible through both objects.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S07 WID_001 case, the first of three WID wrappers that differ only in the
    /// inner type they build.
    /// </summary>
    public class TD_8_3_15_TEST_PRX_CPX_NEG_S07_WID_001 : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_15_TEST_PRX_CPX_NEG_S07_WID_001 reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Exposed unchanged by qIvalidationhelpers, so callers get the same reference, not a
        /// snapshot.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        /// <summary>
        /// Constructing several wrappers in a row sets negPhaseCheck to true repeatedly; the end
        /// state is the same as setting it once.
        /// </summary>
        public TD_8_3_15_TEST_PRX_CPX_NEG_S07_WID_001()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_15_TEST_PRX_CPX_NEG_S07_WID_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Runs before the inner ExecuteTestcase so that the inner run reads the current
            // details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Overwrites the field whether or not the runner had assigned its own list through the
            // setter.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Calling this twice repeats both the helper call and the inner validation with the
            // same three arguments.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // Before any execution, the second and third arguments are two distinct lists, the
            // wrapper's empty one and whatever the inner object holds.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S07 WID_002 case; its lifecycle matches WID_001 step for step.
    /// </summary>
    public class TD_8_3_16_TEST_PRX_CPX_NEG_S07_WID_002 : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_16_TEST_PRX_CPX_NEG_S07_WID_002 reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Null only until the constructor assigns it, and null again if the inner run leaves its
        /// list null.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        /// <summary>
        /// Takes no arguments; the runner configures the wrapper afterwards through testCase alone.
        /// </summary>
        public TD_8_3_16_TEST_PRX_CPX_NEG_S07_WID_002()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_16_TEST_PRX_CPX_NEG_S07_WID_002();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The inner object keeps this reference after the run, so both objects keep pointing
            // at the same details object.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Makes the wrapper's qIvalidationhelpers return the inner results to the runner
            // without copying them.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // The list passed here is the one adopted from the inner object during execution,
            // provided ExecuteTestcase ran first.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // Gives the helper the group messages along with both list references.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S07 WID_003 case, the last of the WID group.
    /// </summary>
    public class TD_8_3_17_TEST_PRX_CPX_NEG_S07_WID_003 : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_17_TEST_PRX_CPX_NEG_S07_WID_003 reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Shared by reference with the inner test once ExecuteTestcase has run.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        /// <summary>
        /// Leaves MPP_Helper.isMultipleCondition as it finds it, so its value here depends on which
        /// wrappers were constructed earlier in the process.
        /// </summary>
        public TD_8_3_17_TEST_PRX_CPX_NEG_S07_WID_003()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_17_TEST_PRX_CPX_NEG_S07_WID_003();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Copies the details reference only; the inner test and this wrapper then share one
            // details object.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Any items the runner placed in the previous list through the setter are no longer
            // reachable from this wrapper after this line.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // The helper sees the same details reference that was copied into the inner object
            // during execution, unless testCase was reassigned since.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // The group messages are passed through untouched by this wrapper.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S08 TIM_004 case, the only S08 case among these wrappers.
    /// </summary>
    public class TD_8_3_18_TEST_PRX_CPX_NEG_S08_TIM_004 : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_18_TEST_PRX_CPX_NEG_S08_TIM_004 reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Replaced by reference during ExecuteTestcase rather than filled in place.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        /// <summary>
        /// Uses the same setup steps as the S07 wrappers; the step number in the name does not
        /// change the constructor.
        /// </summary>
        public TD_8_3_18_TEST_PRX_CPX_NEG_S08_TIM_004()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_18_TEST_PRX_CPX_NEG_S08_TIM_004();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Assigned each time before the inner run, never in the constructor, so only a
            // configured testCase reaches the inner test.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Hands the inner results to the runner through this wrapper's property.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Calls the helper first and the inner validation second, the same order used by every
            // wrapper in this namespace.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // Forwards to ModuleHelperTPT with the two list references, which become one object
            // after execution.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S10 BPX_001 case; its constructor leaves isMultipleCondition as it finds it,
    /// unlike the unsuffixed S10 BPX wrapper.
    /// </summary>
    public class TD_8_3_19_TEST_PRX_CPX_NEG_S10_BPX_001 : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_19_TEST_PRX_CPX_NEG_S10_BPX_001 reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Initialised to null here and replaced by an empty list in the constructor.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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
        #endregion
        /// <summary>
        /// Its setup matches the other non-multiple-condition wrappers line for line.
        /// </summary>
        public TD_8_3_19_TEST_PRX_CPX_NEG_S10_BPX_001()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_19_TEST_PRX_CPX_NEG_S10_BPX_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Copies the details inward so the inner run works on the runner's current test case.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Later reads of qIvalidationhelpers return the inner test's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // The cast exposes the inner object to the helper through iTestCase only.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // If either list is null, null is what the helper receives for that argument.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S07 BPX case, the second of the three that set
    /// MPP_Helper.isMultipleCondition.
    /// </summary>
    public class TD_8_3_1_TEST_PRX_CPX_NEG_S07_BPX : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_1_TEST_PRX_CPX_NEG_S07_BPX reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Empty at construction and shared with the inner object after execution.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        public TD_8_3_1_TEST_PRX_CPX_NEG_S07_BPX()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_1_TEST_PRX_CPX_NEG_S07_BPX();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            // Because this flag is static and not cleared here, wrappers constructed after this
            // one also see isMultipleCondition as true.
            MPP_Helper.isMultipleCondition = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Runs on every execution, so repeated runs always use the latest details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // From here on, changes the inner test makes to its list are visible through this
            // wrapper without another copy.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // The flag set in the constructor is already in effect when this helper call runs.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // Uses the same forwarding as the other wrappers; the extra flag does not alter the
            // arguments.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S10 BPX case, the third and last wrapper that also sets
    /// MPP_Helper.isMultipleCondition.
    /// </summary>
    public class TD_8_3_20_TEST_PRX_CPX_NEG_S10_BPX : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_20_TEST_PRX_CPX_NEG_S10_BPX reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Holds the constructor's empty list until ExecuteTestcase replaces it with the inner
        /// list.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        public TD_8_3_20_TEST_PRX_CPX_NEG_S10_BPX()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_20_TEST_PRX_CPX_NEG_S10_BPX();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            // Sets isMultipleCondition to true, as the S07 BPX and S07 SRQ wrappers do.
            MPP_Helper.isMultipleCondition = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The inner object reads the details from its own testCase property, so this must run
            // before the inner ExecuteTestcase.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the inner list by reference; no items are copied.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Called before the inner ValidateTest, so the inner validation runs after whatever
            // the helper does.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // Passes the group messages and both lists unchanged to the helper.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }

    /// <summary>
    /// Wrapper for the S10 EPX_001 case; it sets only the phase flag.
    /// </summary>
    public class TD_8_3_21_TEST_PRX_CPX_NEG_S10_EPX_001 : iTestCase, iUpdateTestcaseReflection
    {
        private WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_21_TEST_PRX_CPX_NEG_S10_EPX_001 reflectionTestObj;
        #region "Interface Impl"

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// After ExecuteTestcase, it refers to the inner test's list.
        /// </summary>
        System.Collections.Generic.List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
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

        #endregion
        /// <summary>
        /// Leaves MPP_Helper.isMultipleCondition untouched, so a true value left by an earlier
        /// multiple-condition wrapper stays in effect.
        /// </summary>
        public TD_8_3_21_TEST_PRX_CPX_NEG_S10_EPX_001()
        {
            reflectionTestObj = new WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase.TD_8_3_21_TEST_PRX_CPX_NEG_S10_EPX_001();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new System.Collections.Generic.List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// This method will execute the testcases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Without this copy the inner run would use stale or null details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The runner reads the inner results through this wrapper's property after this line.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Uses the list adopted during execution, or the constructor's empty list if
            // ExecuteTestcase has not run.
            ModuleHelperTPT.updateRefObjInMainCs(testObj, (iTestCase)reflectionTestObj, _qivalidation);
            reflectionTestObj.ValidateTest();
            return result;
        }

        public void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {
            // The last argument is read from the inner object when this method is called.
            ModuleHelperTPT.updateReflectionObjectValidationHelper(grpMsgs, _qivalidation, reflectionTestObj.qIvalidationhelpers);
        }
    }
}
