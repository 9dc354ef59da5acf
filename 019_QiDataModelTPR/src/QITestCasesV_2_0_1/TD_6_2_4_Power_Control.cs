/*
 * Wraps the QITestCasesV_1_3_2 power control test of the same name behind iTestCase. A caller
 * assigns testCase, calls ExecuteTestcase, and then reads qIvalidationhelpers or calls
 * ValidateTest. The details pass to the inner object just before its run. Its validation list
 * replaces this object's list right after the run, and both methods return false.
 */
using TelroTraTPR;
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;


namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_4_Power_Control : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Inner power control test object built by the constructor; this class delegates every
        /// step to it.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_4_Power_Control reflectionTestObj = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        private QI_TesterCommCfg m_ObjComm = null;
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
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

        /// <summary>
        /// Holds the empty constructor list until a run; ExecuteTestcase replaces it with the inner
        /// object's list, overwriting any value set earlier.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_6_2_4_Power_Control()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_4_Power_Control();
            // Comm configuration fetched once with false and kept for ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Functions
        public Boolean ExecuteTestcase()
        {
            bool mybool = false;
            // Must happen before the inner ExecuteTestcase; if testCase was never set, the inner
            // test receives null.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            // Read after the run completes; the inner call's return value is not used and this
            // returns false.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return mybool;
        }

        /// <summary>
        /// Hands off to the inner ValidateTest, ignores its result, and returns false.
        /// </summary>
        public Boolean ValidateTest()
        {
            bool mybool = false;

            reflectionTestObj.ValidateTest();

            return mybool;
        }
        #endregion
    }
}
