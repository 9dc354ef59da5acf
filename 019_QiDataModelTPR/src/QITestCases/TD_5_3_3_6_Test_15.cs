using System.Collections.Generic;



using QiDataResultsModel;
using LordeLix;

using AppFrameWork;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_3_6_Test_15 : iTestCase
    {       
        #region Private Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { this.testObj = value; }
        }
        #endregion Private Variables
        #region Qi_Tp_Test Constructor
        public TD_5_3_3_6_Test_15()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Qi_Tp_Test Constructor

        #region Private Variables

        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private Variables

        #region Properties
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { this._qivalidation = value; }
        }
        #endregion Properties
     


        #region Qi_Tp_Test Methods

        /// <summary>
        /// No service is started and qIvalidationhelpers stays empty; an unselected case is left
        /// untouched. Returns false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            if (testObj.TestResultObject.m_IsSelected == true)
            {

                testObj.TestResultObject.UpdateTestResult(TestResult.TestCriteriaMet);
                testObj.TestResultObject.UpdateTestDesc("5.3.3.6 Test#15 is not defined in V1.2.4 Spec");
            }
            return blnRetVal;
        }

        /// <summary>
        /// Adds no result, so the one set in ExecuteTestcase stands.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnRetVal = false;

            return blnRetVal;
        }
        #endregion Qi_Tp_Test Methods
    } // End of class
}
