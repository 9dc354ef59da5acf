/*
 * Provides eighteen iTestCase classes, each a thin wrapper that forwards every call to the test
 * class of the same name in QITestCasesV_1_3_2, except TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_013,
 * which forwards to QITestCasesV_1_3_3. Each wrapper builds its own inner object in the
 * constructor and keeps it for its whole lifetime. A caller sets testCase and then calls
 * ExecuteTestcase, which pushes that TestCaseDetails into the inner object, runs it and takes over
 * the inner object's qIvalidationhelpers list. ValidateTest then forwards to the same inner
 * object. Neither method changes its local reval, so both return false in every case, and results
 * have to be read from the adopted list or from state the inner objects change.
 */
using System.Collections.Generic;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
	/// <summary>
	/// Holds no test logic of its own: each call is handed to a V_1_3_2 object with the same class
	/// name, and this type only carries the test details in and the validation helpers out.
	/// </summary>
	public class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_029 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		/// <summary>
		/// Created once in the constructor and reused by every ExecuteTestcase and ValidateTest
		/// call on this wrapper, so any state the inner object builds while executing is still
		/// there when validation runs.
		/// </summary>
		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_029 reflectionTestObj;
		/// <summary>
		/// Passes straight through to testObj, which stays null until a caller assigns it. The
		/// value reaches the inner object only when ExecuteTestcase runs, so a later assignment is
		/// not seen there until the next execution.
		/// </summary>
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		/// <summary>
		/// Holds the empty list from the constructor until the first execution; after that it
		/// refers to whatever list the inner object exposes.
		/// </summary>
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_029()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_029();
			// Fetched with the argument false when the wrapper is built; the ObjComm setter can
			// replace it afterwards.
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// Has to come before the inner call, because the inner object has no other link to
			// testObj; a null testObj is forwarded unchanged.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// Takes the list reference returned by the inner qIvalidationhelpers without copying
			// any items. If the inner ExecuteTestcase throws, this line is skipped and the
			// previous list stays in place.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			// reval is never assigned after its declaration, so this returns false whatever the
			// inner run did.
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			// testObj is not passed again here, so the inner object validates against the testCase
			// it got during the last ExecuteTestcase; run ExecuteTestcase first so that value is
			// current.
			reflectionTestObj.ValidateTest();
			// Nothing from the inner call is kept, so the result is false in every case.
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Same forwarding shape as the ILL_029 wrapper, but bound to the V_1_3_2 ILL_030 class; all
	/// behaviour beyond forwarding lives in that inner class.
	/// </summary>
	public class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_030 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		/// <summary>
		/// The field type and the constructor call must name the same inner class; changing one
		/// without the other will not compile.
		/// </summary>
		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_030 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_030()
		{
			// A new inner object per wrapper, so two ILL_030 wrappers never share execution state
			// through this field.
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_030();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// Order matters: details in, run, then adopt the helpers, so the list read afterwards
			// matches the run just made.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			// Always false, because reval is left at its initial value.
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			// Relies on the inner object still holding the details from the last ExecuteTestcase
			// on this wrapper.
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// The only wrapper in this set from the TD_8_2_9 group; it forwards to the V_1_3_2 OPT_001
	/// class in the same way as the others.
	/// </summary>
	public class TD_8_2_9_TEST_PTX_CPX_CFG_S04_OPT_001 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_9_TEST_PTX_CPX_CFG_S04_OPT_001 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_2_9_TEST_PTX_CPX_CFG_S04_OPT_001()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_9_TEST_PTX_CPX_CFG_S04_OPT_001();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			// Because of this empty list, a caller reading qIvalidationhelpers before any
			// execution gets an empty list rather than null, unless it assigned null through the
			// setter.
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// The inner object is given the same TestCaseDetails reference held here, so changes
			// the inner test makes to that object are visible through testCase.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// Any list a caller assigned through qIvalidationhelpers before this call is replaced
			// here.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			// On a wrapper that has never executed, this validates an inner object that has not
			// received a testCase from this wrapper.
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// The TD_8_1_1 EPT wrappers, numbered 001 to 013 and then 301 and 302, differ from each other
	/// only in the inner type they build.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_001 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_001 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_001()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_001();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// When testCase was never set, null is what the inner test receives.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			// The bool result carries no outcome; read qIvalidationhelpers instead.
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Forwards to the V_1_3_2 EPT_002 class; only construction and the three forwarding steps
	/// happen here.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_002 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_002 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		/// <summary>
		/// The three constructor steps do not depend on each other; the inner object, the comm
		/// config and the empty helper list are set up separately.
		/// </summary>
		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_002()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_002();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// After this assignment the wrapper and the inner object refer to the same list for as
			// long as the inner object keeps it.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			// No test details are forwarded here, only the call itself.
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Forwards to the V_1_3_2 EPT_003 class with the same execute-then-validate order as its
	/// neighbours.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_003 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_003 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		/// <summary>
		/// Backing field for testCase; the wrapper never creates a TestCaseDetails itself.
		/// </summary>
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_003()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_003();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// Re-sent on every execution, so repeating ExecuteTestcase after changing testCase
			// runs the inner test with the new details.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			// Validation goes to the same inner instance used by ExecuteTestcase, never to a new
			// one.
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_004 class.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_004 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_004 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		/// <summary>
		/// Each new wrapper creates its own inner test object here; inner state is not shared
		/// across wrapper instances.
		/// </summary>
		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_004()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_004();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// Replaced on each execution, so a list read earlier keeps the reference it had, not
			// the newer one.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_005 class, with the same member layout as the other wrappers.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_005 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_005 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_005()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_005();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// The inner object receives the details only at this point; assigning testCase alone
			// triggers nothing.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			// Returns false even when the inner test runs to completion.
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_006 class.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_006 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_006 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		/// <summary>
		/// Stays null until testCase is assigned.
		/// </summary>
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_006()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_006();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// Skipping ExecuteTestcase leaves the inner object without these details when
			// ValidateTest is called.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			// Forwards without arguments; the inner object supplies its own context.
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_007 class.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_007 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_007 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_007()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_007();
			// The comm config is looked up per wrapper at construction, not at each execution.
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// The first execution replaces the empty list built in the constructor.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_008 class.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// Test details flow from this wrapper into the inner object and never in the other
			// direction through this line.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			// Return value is fixed at false.
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_009 class.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_009 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_009 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_009()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_009();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.testCase = testObj;
			// Any exception from the inner run leaves the wrapper's helper list as it was before
			// this call.
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_010 class.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_010 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_010 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_010()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_010();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// Adopts the inner list; from here on, qIvalidationhelpers shows the inner object's
			// list.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_011 class.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_011 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_011 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_011()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_011();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			// Validation state is whatever the inner object kept from its last run.
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_012 class.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_012 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_012 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_012()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_012();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// Forward the current details, run, then take the helper list, in that order.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Unlike the neighbouring EPT wrappers, this one forwards to a class in QITestCasesV_1_3_3
	/// rather than V_1_3_2.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_013 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		/// <summary>
		/// Named in full because the file imports only the V_1_3_2 namespace; the constructor below
		/// must build this same V_1_3_3 type.
		/// </summary>
		private QiDataModelTPR.QITestCasesV_1_3_3.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_013 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_013()
		{
			// Must stay in step with the field type above, which is also from V_1_3_3.
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_3.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_013();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// Adopts the list exposed by the V_1_3_3 class, so its contents come from that version
			// of the test.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_301 class, the first of the two 300-numbered EPT tests.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_301 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_301 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_301()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_301();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// As in every wrapper here, the list reference is taken over without copying items.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

	/// <summary>
	/// Wrapper for the V_1_3_2 EPT_302 class, the last wrapper in this set.
	/// </summary>
	public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_302 : iTestCase
	{
		#region Constants and Enums


		#endregion

		#region Fields

		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_302 reflectionTestObj;
		public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		private QI_TesterCommCfg m_ObjComm = null;
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
		#endregion

		#region Constructor



		public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_302()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_302();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		#endregion

		#region Implementation of the iTestCase Interface

		public bool ExecuteTestcase()
		{
			//execute the Testcase through the reference class object.
			bool reval = false;
			// A null testCase is forwarded as is.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return reval;

		}

		public bool ValidateTest()
		{
			//execute the validate Testcase through the reference class object.
			bool reval = false;
			// Relies on the preceding ExecuteTestcase for the test details the inner object
			// validates against.
			reflectionTestObj.ValidateTest();
			return reval;
		}


		#endregion
	}

}
