/*
 * Wraps the QITestCasesV_1_3_2 power signal characteristics test of the same name for callers that
 * use iTestCase. The constructor prepares the inner object, the comm configuration and an empty
 * validation list. ExecuteTestcase copies testCase in, runs the inner object and adopts its list.
 * ValidateTest only forwards, and neither method returns the inner object's result.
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
    public class TD_6_1_1_Test_3c_Power_Signal_Characteristics : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Holds the inner test case that performs the work; it is never swapped after
        /// construction.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_1_1_Test_3c_Power_Signal_Characteristics reflectionTestObj = null;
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
        /// Initially the empty constructor list; ExecuteTestcase replaces it with the inner
        /// object's list, so entries set beforehand do not survive a run.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_6_1_1_Test_3c_Power_Signal_Characteristics()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_1_1_Test_3c_Power_Signal_Characteristics();
            // Fetched with false once per instance and kept for ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Functions
        public Boolean ExecuteTestcase()
        {
            bool mybool = false;
            // Has to run before the inner ExecuteTestcase so that the inner test sees the details;
            // an unset testCase is handed over as null.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            // Collected after the run; this method still returns its local false.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return mybool;
        }

        /// <summary>
        /// Forwards to the inner ValidateTest and returns false whatever that call reports, as long
        /// as it does not throw.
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
