/*
 * Records whether the device under test can exit cloaking on its own initiative and, if it can,
 * whether cloaking reasons were configured, reading only QIHelper.qIConfiguration. ExecuteTestcase
 * performs no tester actions and returns true. ValidateTest fills the result object of testCase
 * through ValidateSubtest, then re-applies that object's TestResult. testCase must be set first,
 * because its TestResultObject is dereferenced directly.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.SDF
{
    /// <summary>
    /// TD_1_3_2
    /// </summary>
    public class TD_1_3_2_MPP_PTX_SD_PTX_INIT_CLOAK_EXIT : iTestCase
    {
        #region Declarations

        /// <summary>
        /// Tester object to access function from tester and libary.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the results object.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Created empty in the constructor; this test case never adds to it.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Properties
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

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion

        #region constructor
        /// <summary>
        /// constructor 
        /// </summary>
        public TD_1_3_2_MPP_PTX_SD_PTX_INIT_CLOAK_EXIT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Implemented functions from iTestcase

        /// <summary>
        /// Execute Testcase.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret = true;
            return ret;
        }

        /// <summary>
        /// Validate the Test Case
        /// </summary>
        public bool ValidateTest()
        {
            // ret shows only whether ValidateSubtest finished without an exception, not whether
            // any sub result passed.
            bool ret = ValidateSubtest(testCase.TestResultObject);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            return ret;
        }



        #endregion

        #region Private functions

        /// <summary>
        /// Validate the Test Case
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj)
        {
            bool ret = false;
            try
            {
                //Initialize and add each sub test objects with test procedure sentences
                QITestResult st1 = new QITestResult("TD_1_3_2 : Support for PTx initiating Cloak exit", 1);

                QITestResult st2 = new QITestResult("TD_1_3_2 : Verify PTX cloaking reason", 1);

                // st1 always passes; it only records the flag, which bool.ToString writes into the
                // description as True or False.
                st1.UpdateTestResult(TestResult.PASS);
                st1.UpdateTestDesc("Send ATN under cloaking updated as "+ QIHelper.qIConfiguration.supportATNCloaking.ToString(), -1);
                testobj.AddTest(st1, true);

                // When the flag is false, st2 is neither evaluated nor added, leaving st1 as the
                // only sub result.
                if (QIHelper.qIConfiguration.supportATNCloaking)
                {
                    // A null cloakingReason list gives a null Count, and null > 0 is false, so a
                    // null list and an empty list both fail st2.
                    if ((QIHelper.qIConfiguration.cloakingReason?.Count > 0))
                    {
                        st2.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        st2.UpdateTestResult(TestResult.FAIL);
                        st2.UpdateTestDesc("Cloaking instructions not provided", -1);
                    }
                    testobj.AddTest(st2, true);
                }
                ret = true;
            }
            catch (Exception ex)
            {
                // Sub results already added stay on testobj; the method then returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            return ret;
        }



        #endregion
    }
}
