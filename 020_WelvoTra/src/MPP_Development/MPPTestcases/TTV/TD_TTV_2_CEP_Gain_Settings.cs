/*
 * Runs a capture-only stage for this test case. ExecuteTestcase starts the tester service, waits
 * for firmware messages when the case is selected, and stores them with the coil type from the
 * test result object before stopping the service. ValidateTest passes the first stored capture to
 * ValidateSubtest and re-applies the result object's own result afterwards, or marks the case
 * INCONCLUSIVE with a rerun hint when nothing was captured.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using PacketModuleLib;

namespace WelvoTra.MPP_Development.MPPTestcases.TTV
{
    public class TD_TTV_2_CEP_Gain_Settings : iTestCase
    {
        #region Private properties

        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase, one helper per call; only index 0 is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private properties
        #region Public Properties
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return this.m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion Public Properties

        public TD_TTV_2_CEP_Gain_Settings()
        {
            // Fetches the tester communication object up front, before ExecuteTestcase runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// managing events and execute XCE
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {

            bool status = false;
            ObjComm.Start_Service(testCase.TestId);

            #region Subtestcase 1
            // An unselected case stores nothing, so ValidateTest reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region wait for captruvalue
                // Uses a fixed 180 as the wait limit, with the current firmware message count as
                // the previous index.
                ObjComm.waitforvalidMsgs(10, 180, iPrevIndex: ObjComm.iFWmsupdateCount);
                #endregion wait for captruvalue

                // The coil type comes from the test result object rather than being fixed.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));

            }
            #endregion Subtestcase 1

            // Runs on both branches, so the service is stopped whenever it was started.
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        /// <summary>
        /// Validation Logic
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool status = false;

            // Zero helpers means no capture was made.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return status;
        }



        /// <summary>
        /// Validate individual test result object
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;

            #region Subtest 1



            #endregion Subtest 1

            return status;
        }



    }
}
