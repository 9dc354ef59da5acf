/*
 * Presents the QITestCasesV_1_3_2 power control test of the same name as an iTestCase. The state
 * shared between calls is the testCase set by the caller and the validation list read back after a
 * run. ExecuteTestcase copies the first into the inner object, runs it, and replaces the second
 * with the inner list. ValidateTest forwards, and both methods return false.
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
    public class TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Inner test object created once in the constructor; it performs the run and the
        /// validation that this class triggers.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control reflectionTestObj = null;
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
        /// Starts as an empty list; after ExecuteTestcase it holds whatever list the inner object
        /// exposes, and any list a caller set before the run is replaced.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control();
            // Obtained with false during construction; stored and exposed unchanged through
            // ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Functions
        public Boolean ExecuteTestcase()
        {
            bool mybool = false;
            // Forwarding has to precede the run, since the inner test reads testCase; if testCase
            // is unset, null is handed over.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            // Adopted only after the inner run has returned; that run's own return value is
            // discarded and the method yields false.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return mybool;
        }

        /// <summary>
        /// Calls the inner ValidateTest without reading its result; false comes back unless that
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
