/*
 * Reports whether the device under test supports PTx-initiated cloaking, using only the shared
 * QIHelper.qIConfiguration values and no tester traffic. ExecuteTestcase does nothing and returns
 * true, so all the work happens in ValidateTest. ValidateTest adds sub results to the
 * TestResultObject of testCase through ValidateSubtest, then passes that object's own TestResult
 * back to UpdateTestResult. testCase must be set before ValidateTest runs, because its result
 * object is read without a null check.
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
    /// TD_1_3_1
    /// </summary>
    public class TD_1_3_1_MPP_PTX_SD_CLOAK_INIT : iTestCase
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
        /// Validation helper list; the constructor creates it empty and nothing in this test case
        /// adds to it.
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
        public TD_1_3_1_MPP_PTX_SD_CLOAK_INIT()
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
            // ValidateSubtest catches and logs its own exceptions, so ret is false only in that
            // case; the overall result is pushed afterwards whether or not validation finished.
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
                QITestResult st1 = new QITestResult("TD_1_3_1 : Verify PTX initiate cloaking", 1);

                QITestResult st2 = new QITestResult("TD_1_3_1 : Verify PTX cloaking reason", 1);

                // The null-conditional Count yields null for a missing list, and null > 0 is
                // false, so a null or empty cloaking list takes the else branch; otherwise the
                // list must hold an element equal to "PTx initiated".
                if ((LordeLix.QIHelper.qIConfiguration.cloaking?.Count > 0) && (LordeLix.QIHelper.qIConfiguration.cloaking.Contains("PTx initiated")))
                {
                    st1.UpdateTestResult(TestResult.PASS);
                    st1.UpdateTestDesc("Claoking field updated as PTx initiated", -1);
                    testobj.AddTest(st1, true);
                    // The cloaking reason is checked only after cloaking is confirmed; a null or
                    // empty reason list fails st2.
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
                else
                {
                    // Lack of support is not a failure: st1 still passes with an explanatory note,
                    // and st2 is never added, so the report holds a single sub result in this
                    // case.
                    st1.UpdateTestResult(TestResult.PASS);
                    st1.UpdateTestDesc("PTx initiated Cloaking not supported", -1);
                    testobj.AddTest(st1, true);
                }
                ret = true;
            }
            catch (Exception ex)
            {
                // Sub results added before the exception stay on testobj, and the method returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            return ret;
        }



        #endregion
    }
}
