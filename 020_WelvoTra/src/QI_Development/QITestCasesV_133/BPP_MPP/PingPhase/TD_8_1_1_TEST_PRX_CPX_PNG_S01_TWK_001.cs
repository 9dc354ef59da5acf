/*
 * Runs step 1 of the PRX_CPX_PNG ping section and then measures Twake: the time from the last
 * SIG_0009 assertion before the first logged Qi packet to the start of that packet's header.
 * ExecuteTestcase must run first. It starts the service and, when the test is selected, runs the
 * step. It then waits for a Signal_Strength packet described by AddStatusMsgs and stores the
 * captured messages as one QIvalidationhelper in the shared list. ValidateTest later takes the
 * first entry of that list and passes it to ValidateSubtest, which writes a single timed subtest
 * into the test's result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PingPhase
{
    /// <summary>
    /// class name : TD_8_1_1
    /// Requirements : 2.5
    /// Description : Verify Twake
    /// </summary>
    public class TD_8_1_1_TEST_PRX_CPX_PNG_S01_TWK_001 : iTestCase
    {
        #region Global Objects

        /// <summary>
        /// Filled by the constructor from GetTesterCommCfgObject; every tester call in this class
        /// goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one capture per executed run. ValidateTest reads only index 0, and an empty list
        /// makes it fail the whole test.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        #region Test Specific Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_1_1_TEST_PRX_CPX_PNG_S01_TWK_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static flag on ModuleHelperTPT, so just constructing this object changes that
            // shared state before any run.
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }

        /// <summary>
        /// Class Name : TD_8_1_1
        /// Test Name  : Verify Twake
        /// Requirements : 2.5
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blResult = false;
            // Start_Service and Stop_Service are paired. Stop runs whether or not the test is
            // selected, so the service is closed even when capture is skipped.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PRX_CPX_PNG, 1, 1, CoilType.CP_SXF);
                // Blocks until the Signal_Strength condition from AddStatusMsgs is met or the
                // given limits run out. The numeric arguments are passed through as they stand.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored even if the wait gave up, so ValidateSubtest has to cope
                // with empty message lists.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            // The outcome is carried by testCase.TestResultObject; the returned flag stays false.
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
                // An empty list means ExecuteTestcase captured nothing, for instance because the
                // test was not selected, so the test is failed with a setup hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // ValidateSubtest can set TestResult directly on the parent, so the current
                    // value is pushed through UpdateTestResult here.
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
                // Exceptions are logged with the method name and swallowed, so the result stays as
                // it was when the exception occurred.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, EX));
            }
            return blResult;
        }

        /// <summary>
        /// Verify Twake
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blResult = false;
            QITestResult subTest = new QITestResult("TD_8_1_1 : Verify Twake Time", 1);
            try
            {
                // If no SIG_0009 assertion was captured at all, no subtest is added and the parent
                // result itself is failed.
                if (QiPktData.FWassersionMsgs?.Find(x => x.msgType == MsgType.Assert_SIG_0009) != null)
                {

                    if (QiPktData.qIMsgs.Count > 0)
                    {
                        // Takes the latest SIG_0009 that started before the first Qi packet.
                        // Example: assertions at 1.00 s and 1.50 s with the first packet at 1.53 s
                        // selects the 1.50 s one.
                        var dmsg = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.Assert_SIG_0009 && x.dStartTime < QiPktData.qIMsgs[0].dStartTime).LastOrDefault();
                        if (dmsg != null)
                        {
                            // Result is in seconds. Example: 1.53 − 1.50 = 0.030 s, which passes
                            // because 0.019 < 0.030 ≤ 0.064. The lower bound is exclusive and the
                            // upper bound inclusive.
                            double twake = QiPktData.qIMsgs[0].dStartheaderTime - dmsg.dStartTime;
                            if (twake > 0.019 && twake <= 0.064)
                                subTest.TestResult = TestResult.PASS;
                            else
                                subTest.TestResult = default(TestResult);
                            // Maps the subtest to both timestamps and reports the measured value
                            // in milliseconds along with the limits text.
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(subTest, dmsg.dStartTime, QiPktData.qIMsgs[0].dStartheaderTime, "Measured Twake = " + StaticHelpers.FormatTime(twake, Units.MILLI_SECONDS) + " , limits : 19ms ≤ Twake ≤ 64ms");
                        }
                        else
                        {
                            // Reached when every SIG_0009 assertion starts at or after the first
                            // Qi packet.
                            subTest.UpdateTestDesc("TPT unable to initiate Digital Ping");
                            subTest.TestResult = TestResult.FAIL;
                        }
                    }
                    else
                    {
                        subTest.UpdateTestDesc("TPT didn't logged data packet");
                        subTest.TestResult = TestResult.FAIL;
                    }
                    // The subtest is added only on this branch, where at least one assertion
                    // exists.
                    testobj.AddTest(subTest);
                }
                else
                {
                    testobj.UpdateTestDesc("TPT unable to initiate Digital Ping");
                    testobj.TestResult = TestResult.FAIL;
                }
            }
            catch (Exception EX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, EX));
            }
            return blResult;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one expected Signal_Strength element
        /// decoded as SIG_ANALOG_PING. The two strings are the status texts shown for the received
        /// and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement packet1 = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.SIG_ANALOG_PING, null);
            packet1.strReceivedExpData = "TPT logged Signal strength packet.";
            packet1.strNotreceivedExpData = "TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";
            StatusMessageElements.Add(packet1);
            return new StatusMessage(StatusMessageElements, 1);
        }
        #endregion
    }
}
