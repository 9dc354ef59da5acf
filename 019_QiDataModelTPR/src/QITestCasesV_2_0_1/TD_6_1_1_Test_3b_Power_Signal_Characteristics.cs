/*
 * Presents the QITestCasesV_1_3_2 power signal characteristics test of the same name as an
 * iTestCase. testCase must be assigned before ExecuteTestcase, because it is forwarded only there.
 * That method then runs the inner object and takes over its validation list. ValidateTest
 * delegates to the inner object, and both methods hand back false.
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
    public class TD_6_1_1_Test_3b_Power_Signal_Characteristics : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Inner test object, built once and used for both the run and the validation.
        /// </summary>
        QITestCasesV_1_3_2.TD_6_1_1_Test_3b_Power_Signal_Characteristics reflectionTestObj = null;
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
        /// Empty until the first ExecuteTestcase; from then on it returns the list read from the
        /// inner object, and an earlier assignment does not survive the run.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_6_1_1_Test_3b_Power_Signal_Characteristics()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_1_1_Test_3b_Power_Signal_Characteristics();
            // Requested with false at construction; the stored object is what ObjComm returns.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Functions
        public Boolean ExecuteTestcase()
        {
            bool mybool = false;
            // Gives the inner object the caller's details before it runs; a null testObj reaches
            // it unchanged.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            // Taken after the run completes; the inner ExecuteTestcase return value is not read,
            // so the caller sees false.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return mybool;
        }

        /// <summary>
        /// Runs the inner ValidateTest and discards its return value; this method returns false.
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
