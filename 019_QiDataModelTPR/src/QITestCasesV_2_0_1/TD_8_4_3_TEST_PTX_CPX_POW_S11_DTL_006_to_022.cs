/*
 * Adapts test cases from the QITestCasesV_1_3_2 namespace so they can run under the V_2_0_1
 * iTestCase contract. Each class here holds a single instance of a V_1_3_2 test-case class and
 * forwards its work to it. A caller sets testCase, then calls ExecuteTestcase. That call pushes
 * the stored TestCaseDetails into the inner object, runs it, and then takes over the inner
 * object's validation-helper list. ValidateTest then delegates to the inner object's validation.
 * The details object and the helper list are shared with the inner object by reference, not
 * duplicated, so an edit through either side is visible to the other.
 */
using System.Collections.Generic;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    #region V_2_0_1 TestCase can use V_1_3_2 TestCaseyDesign

    /// <summary>
    /// Wraps the V_1_3_2 class of the same name. The wrapper creates one inner instance and reuses
    /// it for every ExecuteTestcase and ValidateTest call, so any state the inner object keeps
    /// between runs also carries over between runs of this wrapper.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006 : iTestCase
    {
        /// <summary>
        /// This is the inner test case that both ExecuteTestcase and ValidateTest forward to. The
        /// type is written fully qualified because this namespace has a class with the same simple
        /// name, and that class takes precedence over the using directive. An unqualified name here
        /// would therefore refer to this wrapper itself.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                // Returns the stored reference itself. A caller that edits the returned details is
                // editing the same object that ExecuteTestcase will hand to the inner test case.
                return testObj;
            }
            set
            {
                // The cast is to the property's own type, so it is an identity conversion and
                // cannot throw. A null value is stored as it is and is passed on to the inner
                // object at the next run.
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts as null, is replaced by an empty list in the constructor, and is replaced again
        /// by the inner object's list after each ExecuteTestcase. Which list it holds therefore
        /// depends on whether a run has happened yet.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Before any run, this returns the constructor's empty list, or whatever a caller
        /// assigned. After a run, it returns the same list reference the inner object exposed, so
        /// entries the inner object adds to that list later also show up here.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006()
        {
            // The inner test case is built once, here. Its constructor runs when this wrapper is
            // constructed, not on each execution.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006();
            // Obtains the tester communication configuration through the static factory, passing
            // false, and keeps it for the ObjComm property.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Gives callers a non-null, empty list to read before the first ExecuteTestcase. The
            // first run replaces this list.
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // This must run before the inner call because the details are handed over at call
            // time. A testCase assigned after this point reaches the inner object only on the next
            // ExecuteTestcase.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // The helpers are read only after the inner run finishes. If the inner ExecuteTestcase
            // throws, this assignment is skipped and the previously held list stays in place.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates without sending testObj again. The inner object keeps the details it
            // received at the last ExecuteTestcase, and this call updates neither those details
            // nor the adopted helper list.
            reflectionTestObj.ValidateTest();
            return retval;
        }

    }
    /// <summary>
    /// Forwards to the V_1_3_2 DTL_007 test case and follows the same set-details, execute,
    /// adopt-helpers, validate order as the DTL_006 wrapper.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007 : iTestCase
    {
        /// <summary>
        /// Holds one instance of the V_1_3_2 DTL_007 class for this wrapper's whole lifetime. The
        /// field is assigned only in the constructor, so every call reaches the same inner object.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Copies the current details reference into the inner test case. If testCase was never
            // set, the inner object receives null at this point.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Replaces the wrapper's list with the inner object's list reference. The empty list
            // created in the constructor is dropped after the first run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // The inner validation uses the inner object's own state. It relies on an earlier
            // ExecuteTestcase for its details, because this wrapper assigns them nowhere else.
            reflectionTestObj.ValidateTest();
            return retval;
        }

    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_008 test case, keeping one inner instance and exposing that
    /// instance's validation helpers after each run.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008()
        {
            // Creating the inner object here, rather than in ExecuteTestcase, means repeated runs
            // of this wrapper share one DTL_008 instance and whatever it keeps between runs.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_008();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // The handover happens on every run, so changing testCase between two ExecuteTestcase
            // calls gives the second run the new details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // The list is taken only after the inner run returns. Reading qIvalidationhelpers
            // during that run still yields the previous list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Calls only the inner validation. Neither testObj nor the helper list is touched
            // here, so their values remain as the last ExecuteTestcase left them.
            reflectionTestObj.ValidateTest();
            return retval;
        }

    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_009 test case. Call order matters: set testCase, then
    /// ExecuteTestcase, then ValidateTest.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009()
        {
            // One DTL_009 instance is made per wrapper. Two wrappers of this class therefore run
            // against two separate inner objects and do not share state through this field.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_009();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Shares the same TestCaseDetails object with the inner test case. Changes the inner
            // run makes to that object are visible through testCase afterwards.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // After this line, the wrapper and the inner object hold the same list reference.
            // Clearing it through qIvalidationhelpers would also clear the inner object's list, as
            // long as the inner getter returns its stored list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates validation to the DTL_009 instance. Calling this before any
            // ExecuteTestcase leaves the inner object without details from this wrapper.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_010 test case, with the same structure and call order as the
    /// other wrappers in this region.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010()
        {
            // Builds the DTL_010 inner instance. The communication configuration and the empty
            // helper list that follow are independent of it.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Passing the details into the inner object is the only point where this wrapper's
            // testCase reaches the V_1_3_2 code.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Adopts the DTL_010 helper list. If the inner property returns null,
            // qIvalidationhelpers becomes null from here on until another value is assigned.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Runs the inner check on the state prepared by the last ExecuteTestcase. This method
            // sends nothing new to the inner object.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_011 test case, holding it in a private field and delegating
    /// execution and validation to it.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_011 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_011 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_011()
        {
            // The inner DTL_011 object lives as long as this wrapper does. There is no way here to
            // swap it for another instance.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_011();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // This assignment must come before the inner ExecuteTestcase call. Reversing the two
            // lines would run the inner case with the details from the previous call, or with none
            // on the first run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Takes the DTL_011 helper list by reference. The wrapper's own empty list is not
            // merged into it.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Validation is left entirely to DTL_011 and uses the details handed over during the
            // last run.
            reflectionTestObj.ValidateTest();
            return retval;
        }

    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_012 test case in the same way as the neighbouring wrappers.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012()
        {
            // Creates the DTL_012 instance once. Any setup its constructor performs happens when
            // this wrapper is constructed.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_012();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Hands the current details reference to DTL_012. Null is passed through unchanged if
            // testCase has not been set.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Swaps in the DTL_012 helper list after the run completes. An exception from the
            // inner run leaves the earlier list in place.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates to DTL_012's validation without refreshing the details or the helpers.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_013 test case through a single inner instance.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013()
        {
            // The DTL_013 inner object is created here and reused by every later ExecuteTestcase
            // and ValidateTest on this wrapper.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_013();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Each run reassigns the inner details, so the inner object always sees the details
            // stored when ExecuteTestcase was last entered.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // The wrapper exposes the inner DTL_013 list from this point. The earlier list,
            // whether the constructor's or an assigned one, is no longer referenced by the
            // wrapper.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates to DTL_013. The result of the inner call is not taken into this wrapper's
            // state.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_014 test case, mirroring the other wrappers member for member.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_014 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_014 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_014()
        {
            // One DTL_014 instance is constructed per wrapper and is never replaced.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_014();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Sets the inner details immediately before the run, so any change to testCase made
            // since the previous run is picked up.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Shares the DTL_014 list reference. Readers of qIvalidationhelpers see whatever that
            // list contains at the time they read it.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Inner validation only. It depends on the details handed over by an earlier
            // ExecuteTestcase on this wrapper.
            reflectionTestObj.ValidateTest();
            return retval;
        }

    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_015 test case, keeping one inner instance.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015()
        {
            // The DTL_015 instance is built before the configuration lookup and the helper list.
            // None of these three steps depends on another.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_015();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Pushes the wrapper's details into DTL_015 at run time. Details set only on the inner
            // object directly would be overwritten here.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Adopts the DTL_015 helper list once the inner run returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates to DTL_015 validation on the state left by the last run.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_016 test case using the same pattern as the other wrappers.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016()
        {
            // Creates the single DTL_016 instance this wrapper forwards to.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_016();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Shares the TestCaseDetails object with DTL_016. Both sides then refer to one object,
            // not two.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Takes the DTL_016 helper list by reference after the run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;



            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates validation to DTL_016 without passing anything new.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_017 test case through one private inner instance.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017()
        {
            // The DTL_017 instance is created once here and reused for every run.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // The details must be handed over before the inner run, because the inner object is
            // given them nowhere else in this class.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Replaces the wrapper's list with the DTL_017 list. A failure in the inner run skips
            // this step.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Calls DTL_017 validation. Execution state from the last run is what it works on.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_018 test case, with the same ordering rules as the other
    /// wrappers.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018()
        {
            // Builds the single DTL_018 inner object used by both forwarding methods.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Gives DTL_018 the current details reference before running it.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Exposes the DTL_018 helper list through this wrapper once the run has finished.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;



            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates to DTL_018 validation without reassigning the details.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_019 test case through a single reused instance.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019()
        {
            // Creates DTL_019 once per wrapper, so separate wrappers never share inner state
            // through this field.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Passes the stored details to DTL_019. Null reaches the inner object if testCase was
            // left unset.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Adopts the DTL_019 list reference after the inner run returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates validation to DTL_019 on the state from the last run.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_020 test case using one inner instance.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020()
        {
            // The DTL_020 inner object is built here and is never replaced.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Hands the details to DTL_020 on every run, so the latest testCase is used.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Shares the DTL_020 helper list from this point onward.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates to DTL_020 validation.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_021 test case through one inner instance.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_021 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_021 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_021()
        {
            // Creates the DTL_021 inner object once for this wrapper.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_021();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Sets the DTL_021 details just before running it, so the run sees the current
            // testCase.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Takes over the DTL_021 helper list once the run is done.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates validation to DTL_021 without updating the details or the helpers.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    /// <summary>
    /// Forwards to the V_1_3_2 DTL_022 test case, the last of the DTL wrappers in this region.
    /// </summary>
    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_022 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_022 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_022()
        {
            // Creates the single DTL_022 instance this wrapper forwards to.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_022();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Hands the current details to DTL_022 before the run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Adopts the DTL_022 helper list after the run. If the run throws, the earlier list
            // stays in place.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates validation to DTL_022.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }


    /// <summary>
    /// Forwards to the V_1_3_2 class TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_002, whose section number
    /// differs from this wrapper's own name. Apart from the inner type, it follows the same
    /// execute-then-validate pattern as the other wrappers.
    /// </summary>
    public class TD_8_4_40_TEST_PTX_CPX_POW_S15_ADT_002 : iTestCase
    {
        /// <summary>
        /// Typed as the V_1_3_2 8_4_39 ADT_002 class. Code that looks up the inner type from this
        /// wrapper's name will not find a class with a matching number.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_002 reflectionTestObj = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = (TestCaseDetails)value;
            }
        }

        /// <summary>
        /// CommCfg object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// CommCfg object
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test Case Details
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_40_TEST_PTX_CPX_POW_S15_ADT_002()
        {
            // Creates the 8_4_39 inner instance once; both forwarding methods reuse it.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_39_TEST_PTX_CPX_POW_S15_ADT_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// ExecuteTestcase()
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Passes the wrapper's details to the 8_4_39 inner object before it runs.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // Exposes the inner object's helper list through this wrapper after the run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return retval;
        }


        /// <summary>
        /// ValidateTest()
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // Delegates validation to the 8_4_39 inner object on the state left by the last
            // ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return retval;
        }
    }

    #endregion



}
