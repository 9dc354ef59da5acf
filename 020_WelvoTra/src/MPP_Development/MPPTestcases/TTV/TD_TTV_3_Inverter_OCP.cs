/*
 * Runs a capture-only stage for this test case. ExecuteTestcase starts the tester service, waits
 * for firmware messages when the case is selected, and stores them with the coil type from the
 * test result object, then stops the service. ValidateTest passes the first stored capture to
 * ValidateSubtest and re-applies the result object's own result, or reports INCONCLUSIVE asking
 * for a setup check when no capture exists.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using PacketModuleLib;

namespace WelvoTra.MPP_Development.MPPTestcases.TTV
{
    public class TD_TTV_3_Inverter_OCP : iTestCase
    {
        #region Private properties

        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Holds one helper per ExecuteTestcase call; only index 0 is read.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private properties
        #region Public Properties
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return this.m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion Public Properties

        public TD_TTV_3_Inverter_OCP()
        {
            // The tester communication object is fetched here so it is available before
            // ExecuteTestcase.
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
            // When unselected nothing is stored, so ValidateTest later reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region wait for captruvalue
                // The wait limit is a fixed 180, and the current firmware message count is the
                // previous index.
                ObjComm.waitforvalidMsgs(10, 180, iPrevIndex: ObjComm.iFWmsupdateCount);
                #endregion wait for captruvalue

                // Stores the capture with the coil type from the test result object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));

            }
            #endregion Subtestcase 1

            // Reached on both branches, so the service is always stopped.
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

            // An empty list means nothing was captured.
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
