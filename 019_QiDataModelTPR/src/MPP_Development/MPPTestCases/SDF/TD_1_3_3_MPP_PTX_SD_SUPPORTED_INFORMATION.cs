/*
 * Lists the proprietary packets the device under test is configured to support, taken from
 * QIHelper.qIConfiguration.supportProprietary, as the description of a single sub result. No
 * tester actions run: ExecuteTestcase just returns true. ValidateTest builds the sub result
 * through ValidateSubtest, then re-applies the result object's TestResult. testCase must be set
 * before validation, because its TestResultObject is read without a check.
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
    /// TD_1_3_3
    /// </summary>
    public class TD_1_3_3_MPP_PTX_SD_SUPPORTED_INFORMATION : iTestCase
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
        /// Created empty by the constructor and left untouched by this test case.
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
        public TD_1_3_3_MPP_PTX_SD_SUPPORTED_INFORMATION()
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
            // ret is false only if ValidateSubtest hit an exception; the overall result is updated
            // in either case.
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
                QITestResult st1 = new QITestResult("TD_1_3_3 : Supported proprietary packet", 1);

                // A null list yields a null Count, and null > 0 is false, so a null list and an
                // empty list both take the else branch.
                if ((QIHelper.qIConfiguration.supportProprietary?.Count > 0))
                {
                    st1.UpdateTestResult(TestResult.PASS);
                    // Each entry gets its own UpdateTestDesc call, in list order, and a null entry
                    // is written as an empty string instead of null. For a list of two names, st1
                    // receives two description calls.
                    foreach(string prpietary in QIHelper.qIConfiguration.supportProprietary)
                        st1.UpdateTestDesc(prpietary ?? "", -1);
                }
                else
                {
                    // Having no proprietary packet is still a pass; only the description differs
                    // from the supported case.
                    st1.UpdateTestResult(TestResult.PASS);
                    st1.UpdateTestDesc("Proprietary packet was not supported", -1);
                }
                testobj.AddTest(st1, true);

                ret = true;
            }
            catch (Exception ex)
            {
                // If anything throws before AddTest, no sub result is recorded and false is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            return ret;
        }



        #endregion
    }
}
