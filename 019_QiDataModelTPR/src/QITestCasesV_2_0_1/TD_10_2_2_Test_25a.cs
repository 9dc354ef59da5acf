/*
 * Runs the QITestCasesV_1_3_2 test case of the same name behind the iTestCase interface. A caller
 * first assigns testCase and then calls ExecuteTestcase. After that it reads the validation
 * entries from qIvalidationhelpers and may call ValidateTest. Both run methods pass the work to
 * one inner object that the constructor builds.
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
    public class TD_10_2_2_Test_25a : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Holds the inner test case that does the actual work; it is never replaced after
        /// construction.
        /// </summary>
        QITestCasesV_1_3_2.TD_10_2_2_Test_25a reflectionTestObj = null;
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
        /// Empty until ExecuteTestcase runs; after that it returns the list taken from the inner
        /// object.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_10_2_2_Test_25a()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_10_2_2_Test_25a();

            // Comm configuration requested with false; it is stored and offered through ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Functions
        public Boolean ExecuteTestcase()
        {
            bool mybool = false;
            // The test details must be set before the inner run starts; a null testObj is passed
            // on unchanged.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            // The inner object's list replaces the empty one only after the run has finished.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return mybool;
        }

        /// <summary>
        /// Calls the inner ValidateTest and discards its result, so this returns false unless that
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
