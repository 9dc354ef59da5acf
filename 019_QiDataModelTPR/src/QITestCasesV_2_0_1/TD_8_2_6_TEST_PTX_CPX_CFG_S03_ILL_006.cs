using System.Collections.Generic;
using QiDataResultsModel;
using System.Xml.Schema;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            // Read only when ExecuteTestcase runs, so a value set after a run takes effect on the
            // next run.
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            // A list set here is not given to the delegate and is replaced by the next
            // ExecuteTestcase call.
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006()
        {   
            // Each wrapper creates its own instance of the same-named QITestCasesV_1_3_2 class and
            // keeps it for its whole life. It is not recreated between runs, so any state the
            // delegate holds carries over from one execution to the next.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006();
            // The wrapper keeps this object and exposes it through ObjComm. Nothing here passes
            // it, or a replacement set through ObjComm, to the delegate.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so qIvalidationhelpers is not null before the first run.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            // The details are copied onto the delegate on every run, just before it executes, so a
            // test case set after construction still reaches it. A null test case is passed on as
            // it is.
            reflectionTestObj.testCase = testObj; 
            // The delegate's return value is dropped. If it throws, the exception leaves before
            // the list below is replaced, so the previous results stay in place.
            reflectionTestObj.ExecuteTestcase(); 
            // The list held before this call, including the empty one from the constructor, is
            // replaced by the delegate's list, not merged with it. A reference taken earlier from
            // qIvalidationhelpers will not see these results, so read the property after this
            // method returns. If the delegate's list is null, this wrapper then reports null.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            // Isrecorded is never changed, so this always returns false whatever the delegate did.
            // The outcome has to be read from qIvalidationhelpers.
            return Isrecorded;
        }
         /// <summary>
         /// Hands validation to the same delegate instance that ExecuteTestcase ran, so both calls
         /// must go through one wrapper. The delegate's result is dropped and this always returns
         /// false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_007 through its QITestCasesV_1_3_2 counterpart. It works exactly like ILL_006
    /// above: one delegate per wrapper, and both methods always return false.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_007 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_007 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_007()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_007();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            // Must come before the call so the delegate runs with this wrapper's details.
            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the list rather than merging, so read qIvalidationhelpers only after this
            // returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Uses the same delegate that ran ExecuteTestcase and always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_008 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_008 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_008 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_008()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_008();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list; a reference taken before this call keeps the old results.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_009 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_009 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_009 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_009()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_009();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list, and becomes null if the delegate's list is null.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_010 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_010 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_010 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_010()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_010();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list; read qIvalidationhelpers after this returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_011 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_011 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_011 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_011()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_011();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list; if the delegate throws, this line is not reached and the
            // old list remains.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_012 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_012 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_012 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_012()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_012();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list rather than adding to it.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_013 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_013 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_013 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_013()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_013();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list; read qIvalidationhelpers after this returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_014 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_014 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_014 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_014()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_014();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list, and becomes null if the delegate's list is null.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_015 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_015 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_015 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_015()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_015();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list rather than adding to it.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_016 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_016 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_016 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_016()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_016();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list; read qIvalidationhelpers after this returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_017 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_017 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_017 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_017()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_017();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list; if the delegate throws, the old list remains.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_018 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_018 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_018 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_018()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_018();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list rather than adding to it.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_019 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_019 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_019 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_019()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_019();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list; read qIvalidationhelpers after this returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_020 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_020 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_020 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_020()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_020();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list, and becomes null if the delegate's list is null.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_021 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_021 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_021 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_021()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_021();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list rather than adding to it.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_022 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_022 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_022 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_022()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_022();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list; read qIvalidationhelpers after this returns.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
    /// <summary>
    /// Runs ILL_023 through its QITestCasesV_1_3_2 counterpart, in the same way as ILL_006.
    /// </summary>
    public class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_023 : iTestCase
    {
    	/// <summary>
        ///Reflection object creation for version specific implementation
        /// </summary>
        QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_023 reflectionTestObj = null;

         /// <summary>
         /// This obj Should be set Before testcase Execution
         /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This obj Should be set Before testcase Execution
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        ///  This obj Will be used for return validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_023()
        {   
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_023();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the testcase based on the test Id
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Isrecorded = false;

            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); 
            // Replaces the earlier list; if the delegate throws, the old list remains.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            
            return Isrecorded;
        }
         /// <summary>
         /// Acts on the delegate from the last run; always returns false.
         /// </summary>
         public bool ValidateTest()
         {
             bool Isrecorded = false;
             reflectionTestObj.ValidateTest(); 
             
             return Isrecorded;
         }
    }
}
