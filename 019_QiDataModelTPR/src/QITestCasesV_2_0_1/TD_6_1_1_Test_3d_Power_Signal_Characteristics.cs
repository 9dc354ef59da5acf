/*
 * Runs the power signal characteristics test of the same name from QITestCasesV_1_3_2 through
 * iTestCase. Callers assign testCase first, then call ExecuteTestcase, then read
 * qIvalidationhelpers. Input goes into the inner object only inside ExecuteTestcase, and results
 * come back only as the list it reports. Both ExecuteTestcase and ValidateTest return false.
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
    public class TD_6_1_1_Test_3d_Power_Signal_Characteristics : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Inner test object created in the constructor; the run and the validation are both
        /// carried out by it.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_1_1_Test_3d_Power_Signal_Characteristics reflectionTestObj = null;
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
        /// dropping anything assigned before.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_6_1_1_Test_3d_Power_Signal_Characteristics()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_1_1_Test_3d_Power_Signal_Characteristics();
            // Obtained with the argument false during construction and exposed unchanged by
            // ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Functions
        public Boolean ExecuteTestcase()
        {
            bool mybool = false;
            // Placed before the inner run on purpose, since that run reads the details; if
            // testCase is unset, null is sent.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            // Read after the run completes; the inner call's return value is not used and the
            // method returns false.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return mybool;
        }

        /// <summary>
        /// Delegates to the inner ValidateTest, drops its result and returns false.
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
