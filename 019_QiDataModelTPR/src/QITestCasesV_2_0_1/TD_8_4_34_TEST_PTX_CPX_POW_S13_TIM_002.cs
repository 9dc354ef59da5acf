/*
 * Wraps seven timing test cases from the QITestCasesV_1_3_2 namespace so they can run through
 * iTestCase classes in this namespace. Each wrapper creates its counterpart in the constructor.
 * ExecuteTestcase hands the counterpart the current testCase, runs it, and adopts the
 * counterpart's helper list, while ValidateTest asks the counterpart to validate. testCase must be
 * set before ExecuteTestcase, and ExecuteTestcase must run before ValidateTest, because the
 * counterpart only receives testCase there. Every wrapper method returns false.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Delegates to the TIM_002 class of the V_1_3_2 namespace, so the test's commands and checks
    /// all live in that counterpart.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_002 : iTestCase
    {
		/// <summary>
		/// Created once per wrapper, so repeated runs reuse the same counterpart instance and any
		/// state it keeps between runs.
		/// </summary>
		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_002 reflectionTestObj;

		#region [Public Properties]

		public TestCaseDetails testCase
		{
			get { return testObj; }
			set { testObj = value; }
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

		public List<QIvalidationhelper> qIvalidationhelpers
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

		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;

		#region [ Public methods ]
		public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_002()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_002();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool ReturnVal = false;
			// The counterpart receives testCase only at this point, so it must already be set on
			// the wrapper. The wrapper's own ObjComm is not passed on.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// Replaces the empty list made in the constructor with the counterpart's list, so
			// qIvalidationhelpers reports what the counterpart recorded.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return ReturnVal;
		}

		public bool ValidateTest()
		{
			bool ReturnVal = false;
			// The counterpart's bool is discarded, and this method returns false whatever it
			// reports.
			reflectionTestObj.ValidateTest();
			return ReturnVal;
		}
		#endregion
	}

    /// <summary>
    /// Uses the same delegation as the TIM_002 wrapper, bound to the TIM_003 counterpart.
    /// </summary>
    public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_003 : iTestCase
    {
		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_003 reflectionTestObj;

		#region [Public Properties]

		public TestCaseDetails testCase
		{
			get { return testObj; }
			set { testObj = value; }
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

		public List<QIvalidationhelper> qIvalidationhelpers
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

		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;

		#region [ Public methods ]
		public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_003()
		{
			// The counterpart is built here, before any test runs, so its own constructor runs
			// once per wrapper.
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_003();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool ReturnVal = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// The list created in this wrapper's constructor is dropped from this point on in
			// favour of the counterpart's list.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return ReturnVal;
		}

		public bool ValidateTest()
		{
			bool ReturnVal = false;
			// If this runs before ExecuteTestcase, the counterpart validates without the testCase
			// this wrapper holds, since that is passed on only in ExecuteTestcase.
			reflectionTestObj.ValidateTest();
			return ReturnVal;
		}
		#endregion
	}

	/// <summary>
	/// Binds the same wrapper pattern to the TIM_004 counterpart.
	/// </summary>
	public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_004 : iTestCase
    {
		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_004 reflectionTestObj;

		#region [Public Properties]

		public TestCaseDetails testCase
		{
			get { return testObj; }
			set { testObj = value; }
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

		public List<QIvalidationhelper> qIvalidationhelpers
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

		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;

		#region [ Public methods ]
		public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_004()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_004();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool ReturnVal = false;
			// Overwrites the counterpart's testCase on every run, so the latest value set on this
			// wrapper is the one used.
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return ReturnVal;
		}

		public bool ValidateTest()
		{
			bool ReturnVal = false;
			// Validation state lives entirely in the counterpart, and this wrapper's returned
			// value is always false.
			reflectionTestObj.ValidateTest();
			return ReturnVal;
		}
		#endregion
	}

	/// <summary>
	/// Binds the same wrapper pattern to the TIM_005 counterpart.
	/// </summary>
	public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_005 : iTestCase
    {
		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_005 reflectionTestObj;

		#region [Public Properties]

		public TestCaseDetails testCase
		{
			get { return testObj; }
			set { testObj = value; }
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

		public List<QIvalidationhelper> qIvalidationhelpers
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

		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;

		#region [ Public methods ]
		public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_005()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_005();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool ReturnVal = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// Until this line runs, qIvalidationhelpers returns the empty list from the
			// constructor.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return ReturnVal;
		}

		public bool ValidateTest()
		{
			bool ReturnVal = false;
			reflectionTestObj.ValidateTest();
			return ReturnVal;
		}
		#endregion
	}

	/// <summary>
	/// Binds the same wrapper pattern to the TIM_006 counterpart.
	/// </summary>
	public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_006 : iTestCase
    {
		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_006 reflectionTestObj;

		#region [Public Properties]

		public TestCaseDetails testCase
		{
			get { return testObj; }
			set { testObj = value; }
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

		public List<QIvalidationhelper> qIvalidationhelpers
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

		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;

		#region [ Public methods ]
		public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_006()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_006();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool ReturnVal = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// Takes over whatever list the counterpart exposes after its run, including the
			// helpers its ExecuteTestcase added.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return ReturnVal;
		}

		public bool ValidateTest()
		{
			bool ReturnVal = false;
			reflectionTestObj.ValidateTest();
			return ReturnVal;
		}
		#endregion
	}

	/// <summary>
	/// Binds the same wrapper pattern to the TIM_007 counterpart.
	/// </summary>
	public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_007 : iTestCase
    {
		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_007 reflectionTestObj;

		#region [Public Properties]

		public TestCaseDetails testCase
		{
			get { return testObj; }
			set { testObj = value; }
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

		public List<QIvalidationhelper> qIvalidationhelpers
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

		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;

		#region [ Public methods ]
		public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_007()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_007();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool ReturnVal = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return ReturnVal;
		}

		public bool ValidateTest()
		{
			bool ReturnVal = false;
			// The counterpart must already have run ExecuteTestcase through this wrapper for
			// validation to see a testCase.
			reflectionTestObj.ValidateTest();
			return ReturnVal;
		}
		#endregion
	}

	/// <summary>
	/// Binds the same wrapper pattern to the TIM_008 counterpart, the last of the seven.
	/// </summary>
	public class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_008 : iTestCase
    {
		private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_008 reflectionTestObj;

		#region [Public Properties]

		public TestCaseDetails testCase
		{
			get { return testObj; }
			set { testObj = value; }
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

		public List<QIvalidationhelper> qIvalidationhelpers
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

		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;

		#region [ Public methods ]
		public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_008()
		{
			reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_008();
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool ReturnVal = false;
			reflectionTestObj.testCase = testObj;
			reflectionTestObj.ExecuteTestcase();
			// Adopts the counterpart's helper list after the run, as every wrapper in this file
			// does.
			_qivalidation = reflectionTestObj.qIvalidationhelpers;
			return ReturnVal;
		}

		public bool ValidateTest()
		{
			bool ReturnVal = false;
			// Returns false regardless of the counterpart's result, which is discarded.
			reflectionTestObj.ValidateTest();
			return ReturnVal;
		}
        #endregion
    }
}
