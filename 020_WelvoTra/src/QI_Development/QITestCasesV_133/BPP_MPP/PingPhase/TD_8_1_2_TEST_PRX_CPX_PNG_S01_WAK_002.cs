/*
 * Runs step 2 of the PRX_CPX_PNG ping section and passes when the first logged Qi packet is either
 * Signal_Strength or Identification. ExecuteTestcase starts the service and, if the test is
 * selected, runs the step. It waits using an empty status message rather than a packet condition,
 * stores the capture in the shared helper list, and then stops the service. ValidateTest hands the
 * first capture to ValidateSubtest. Unless an exception occurs, ValidateSubtest adds exactly one
 * subtest to the result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PingPhase
{
    /// <summary>
    /// class name : TD_8_1_2
    /// Requirements : 2.5
    /// </summary>
    public class TD_8_1_2_TEST_PRX_CPX_PNG_S01_WAK_002 : iTestCase
    {
        #region Global Objects
        /// <summary>
        /// Set by the constructor; all start, wait, capture and mapping calls go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one capture per executed run. Only index 0 is validated, and an empty list fails
        /// the test.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Test Specific Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_1_2_TEST_PRX_CPX_PNG_S01_WAK_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets the shared static ping-phase flag on ModuleHelperTPT as soon as the object is
            // constructed.
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }

        /// <summary>
        /// Class Name : TD_8_1_2
        /// Test Name  : Verify the first received data packet by PRx
        /// Requirements : 2.5
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blResult = false;
            // Paired with Stop_Service below, which runs even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PRX_CPX_PNG, 2, 1, CoilType.CP_SXF);
                // The StatusMessage has no elements and a count of 0, so the wait is given no
                // packet to look for.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Stored whether or not anything useful arrived, so validation has to handle an
                // empty qIMsgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            // The outcome lives in testCase.TestResultObject; the returned flag stays false.
            return blResult;
        }

        /// <summary>
        /// Validate Test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blResult = false;
            try
            {
                // No capture means ExecuteTestcase skipped the run, so the test is failed with a
                // setup hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Pushes whatever TestResult the subtest validation left on the parent through
                    // UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception EX)
            {
                // Exceptions are logged and swallowed; the result is left as it stood.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, EX));
            }
            return blResult;
        }

        /// <summary>
        /// Verify first data packet
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blResult = false;
            QITestResult subTest = new QITestResult("TD_8_1_2 : Verify first received data packet", 1);
            try
            {

                // With no Qi packets the subtest is failed with a message instead of being mapped.
                if (QiPktData.qIMsgs.Count > 0)
                {
                    // Only index 0 is checked, so a Signal_Strength or Identification packet that
                    // arrives later does not count.
                    if (QiPktData.qIMsgs[0].msgType == MsgType.Signal_Strength || QiPktData.qIMsgs[0].msgType == MsgType.Identification)
                        subTest.TestResult = TestResult.PASS;
                    else
                        subTest.TestResult = default(TestResult);

                    // Maps the subtest to the first packet's index and start/stop times, and
                    // reports that packet's type by its enum description.
                    ObjComm.objhelper.UpdateTestResultswithMapping(subTest, QiPktData.qIMsgs[0].GlobalPktIndex, QiPktData.qIMsgs[0].dStartTime, QiPktData.qIMsgs[0].dStopTime, "Received first data packet as " + EnumHelper.GetEnumDescription(QiPktData.qIMsgs[0].msgType));
                }
                else
                {
                    subTest.UpdateTestDesc("TPT didn't logged data packet");
                    subTest.TestResult = TestResult.FAIL;
                }
                // Reached on both branches, so the parent gets this subtest whether it passed or
                // failed.
                testobj.AddTest(subTest);
            }
            catch (Exception EX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, EX));
            }
            return blResult;
        }
        #endregion
    }
}
