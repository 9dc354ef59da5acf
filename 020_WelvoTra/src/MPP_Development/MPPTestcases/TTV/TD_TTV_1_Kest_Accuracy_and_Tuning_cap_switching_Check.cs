/*
 * Runs a capture-only stage for this test case. ExecuteTestcase starts the tester service and,
 * when the case is selected, waits for firmware messages. It stores them with the coil type taken
 * from the test result object, then stops the service. ValidateTest later passes the first stored
 * capture to ValidateSubtest and re-applies the result object's current result, or marks the case
 * INCONCLUSIVE when nothing was captured.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using PacketModuleLib;

namespace WelvoTra.MPP_Development.MPPTestcases.TTV
{
    public class TD_TTV_1_Kest_Accuracy_and_Tuning_cap_switching_Check : iTestCase
    {
        #region Private properties

        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase, one entry per call; ValidateTest uses only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private properties
        #region Public Properties
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return this.m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion Public Properties

        /// <summary>
        /// The communication object is fetched here, so it is ready before ExecuteTestcase runs.
        /// </summary>
        public TD_TTV_1_Kest_Accuracy_and_Tuning_cap_switching_Check()
        {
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
            // When unselected nothing is stored, which makes ValidateTest report INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region wait for captruvalue
                // Waits within a fixed limit of 180 and passes the current firmware message count
                // as the previous index.
                ObjComm.waitforvalidMsgs(10, 180, iPrevIndex: ObjComm.iFWmsupdateCount);
                #endregion wait for captruvalue

                // Unlike tests that fix the coil, this one takes the coil type from the test
                // result object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));

            }
            #endregion Subtestcase 1

            // Reached on both branches, so a started service is always stopped.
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

            // An empty list means ExecuteTestcase captured nothing.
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
