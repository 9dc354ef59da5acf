/*
 * Lets a caller run the test case of the same name in QITestCasesV_1_3_2 through the iTestCase
 * interface. The caller sets testCase, calls ExecuteTestcase, and then reads qIvalidationhelpers.
 * The test details are handed to the inner object just before it runs. Afterwards, the list that
 * the inner object reports replaces this object's own list.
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
    public class TD_10_2_1_Test_25 : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Inner test object, created in the constructor and kept for the life of this instance;
        /// ExecuteTestcase only forwards data to it and reads results back.
        /// </summary>
        QITestCasesV_1_3_2.TD_10_2_1_Test_25 reflectionTestObj = null;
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
        /// Starts as the empty list made in the constructor; any list set here before
        /// ExecuteTestcase is overwritten by the inner object's list when that method runs.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_10_2_1_Test_25()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_10_2_1_Test_25();

            // Fetched once per instance with the argument false and exposed through ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Functions
        public Boolean ExecuteTestcase()
        {
            bool mybool = false;
            // Has to come before the inner run; if testCase was never set, the inner object
            // receives null.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();
            // Read only after the inner run so it holds that run's entries; the inner return value
            // is not read and this method returns false.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return mybool;
        }

        public Boolean ValidateTest()
        {
            bool mybool = false;

            return mybool;
        }
        #endregion
    }
}
