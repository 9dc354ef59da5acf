/*
 * Reuses the QITestCasesV_1_3_2 implementation of TD_7_1_1_Load_Modulation for the 2.0.1 suite
 * instead of repeating its logic. The constructor creates that inner test, a tester communication
 * object and an empty helper list. ExecuteTestcase passes the current testCase to the inner
 * object, runs it, then takes over the inner object's validation helper list. ValidateTest
 * delegates to the same inner object, so ExecuteTestcase must run first for the inner object to
 * hold the test case. Both methods return false on every path, so any outcome has to be read from
 * the test case object.
 */
#region USING DIRECTIVES

using AppFrameWork;
using TelroTra;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

#endregion

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_7_1_1_Load_Modulation : iTestCase
    {

        #region USER VARIABLES
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Test case
        /// </summary>
        TestCaseDetails testObj = null;

        /// <summary>
        /// qi validation object
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Reference of TestCase defined in QITestCasesV_1_3_2
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_7_1_1_Load_Modulation reflectionTestObj;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// this will hold test case object
        /// </summary>
        public TestCaseDetails testCase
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
        /// <summary>
        /// this will hold communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// this will hold qidata properties
        /// </summary>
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
        #region Constructor
        public TD_7_1_1_Load_Modulation()
        {
            // The inner test is created once per wrapper and reused by both ExecuteTestcase and
            // ValidateTest, so any state it keeps between the two calls is kept here too.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_7_1_1_Load_Modulation();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        #endregion
        #region EXECUTE
        public bool ExecuteTestcase()
        {
            bool returnval = false;
            // The inner object needs the current test case before it runs, because testCase may be
            // assigned after construction.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the list created in the constructor with the inner object's list, so
            // callers reading qIvalidationhelpers afterwards see the inner test's entries.
            qIvalidationhelpers = reflectionTestObj.qIvalidationhelpers;
            return returnval;
        }
        #endregion

        #region VALIDATE
        public bool ValidateTest()
        {
            bool returnval = false;
            // The inner object's return value is discarded, and this method returns false whatever
            // it reports.
            reflectionTestObj.ValidateTest();
            return returnval;
        }
        #endregion
    }
}
