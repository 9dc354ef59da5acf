/*
 * Drives the power control test of the same name in QITestCasesV_1_3_2 through iTestCase. testCase
 * has to be assigned before ExecuteTestcase, because it is copied into the inner object only
 * there. After the inner run, that object's validation list becomes this object's list.
 * ValidateTest simply forwards, and neither method passes on the inner result.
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
    public class TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Inner test case built when this object is constructed; every test step runs through it
        /// and it is never replaced.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control reflectionTestObj = null;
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
        /// Empty until the first ExecuteTestcase; that method then assigns the inner object's list
        /// here, so a value set earlier does not last past a run.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control();
            // Requested once with false and kept in m_ObjComm for the ObjComm property.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Functions
        public Boolean ExecuteTestcase()
        {
            bool mybool = false;
            // Gives the inner test the caller's details before it starts; a testCase that was
            // never assigned arrives there as null.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            // Picked up once the run has returned; the inner return value is ignored and this
            // method returns false.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return mybool;
        }

        /// <summary>
        /// Delegates to the inner ValidateTest and drops what it returns; false is the result
        /// unless it throws.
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
