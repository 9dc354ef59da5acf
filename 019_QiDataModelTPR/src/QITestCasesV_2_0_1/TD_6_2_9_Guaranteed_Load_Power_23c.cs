/*
 * Exposes the QITestCasesV_1_3_2 guaranteed load power test of the same name as an iTestCase. The
 * constructor sets up the inner object, the comm configuration and an empty validation list.
 * ExecuteTestcase sends testCase into the inner object, runs it, and adopts the validation list it
 * reports. ValidateTest delegates to the inner object, and both methods return the local false.
 */
using TelroTraTPR;
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;


namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_9_Guaranteed_Load_Power_23c : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Inner test case created once in the constructor; both ExecuteTestcase and ValidateTest
        /// act through it.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_9_Guaranteed_Load_Power_23c reflectionTestObj = null;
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
        /// Empty list until a run; ExecuteTestcase then replaces it with the inner object's list,
        /// so any entries assigned before the run are not kept.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_6_2_9_Guaranteed_Load_Power_23c()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_9_Guaranteed_Load_Power_23c();
            // Requested with false during construction; the result is stored and returned
            // unchanged by ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Functions
        public Boolean ExecuteTestcase()
        {
            bool mybool = false;
            // The inner test reads its details during the run, so they are forwarded here first;
            // an unset testCase is passed through as null.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            // Collected after the inner run completes; that run's return value is not read, and
            // the method returns false.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return mybool;
        }

        /// <summary>
        /// Calls the inner ValidateTest, ignores its return value, and returns false unless that
        /// call throws.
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
