/*
 * Runs one MPP test case on the MPP1 coil that checks the FOD measurement window the receiver
 * reports in its configuration packet, then grades what was captured. ExecuteTestcase starts the
 * tester service, launches the test, waits for messages and stores them in a QIvalidationhelper.
 * ValidateTest must run afterwards, because it reads the first stored helper. ValidateSubtest
 * requires both the 128 kHz and 360 kHz assertion checks to pass before it checks the
 * configuration packet and the negotiated load, and it rolls its two subresults into the main
 * result on every path.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test
{
    public class TD_1_12_2_2_MPP_PRX_FOD_MEAS_WINDOW_OFFSET_TIMING : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest; an empty list means nothing was
        /// captured, and the test is then aborted.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #region Properties

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Copied from the capture's parameters in ValidateSubtest just before the assertion
        /// checks; they stay null until then.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        #endregion

        public TD_1_12_2_2_MPP_PRX_FOD_MEAS_WINDOW_OFFSET_TIMING()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

            // These flags are static on MPP_Helper, so setting them here affects any later user of
            // the helper until something resets them.
            MPP_Helper.isMultipleCondition = false;
            MPP_Helper.enableFWAssertion = true;
        }

        public bool ExecuteTestcase()
        {
            bool bret = false;
            ObjComm.Start_Service(testCase.TestId, null);
            {
                // Precondition

                // Step 1
                // Note : Nothing TBD
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coil = CoilType.TPT_MPP1;
                    // The wait scales with the number of selected test cases; for example, three
                    // selected cases give three times the base constant in seconds.
                    int timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                    ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.ReceiptCount_Validation);
                    // Blocks until valid messages arrive or the timeout passes; the captured
                    // messages are then read with Getupdatedmsgs and stored as one helper.
                    ObjComm.waitforvalidMsgs(10, timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                        ComplianceSubtestEnum.Wireless, coil));
                }

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bret;
        }

        public bool ValidateTest()
        {
            bool bret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded, since ExecuteTestcase stores at most one per
                // run.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture, the test is marked aborted rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_ABORTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bret = false;
            QITestResult itesta = new QITestResult("Validate PTx Negotiated power", 1);
            QITestResult itestb = new QITestResult("Validate Configuration packet", 2);

            try
            {
                #region Validation
                // These fixed bounds are passed unchanged to ValNegoLoadInEacpPkt as its second
                // index pair, separate from the range that the assertion checks produce.
                int start_index = 5;
                int stop_index = 15;
                int start_index1 = 0;
                int stop_index1 = QiPktData.tcParams.TestStopInd;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                //Assertion Validation
                bool bMsgValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itesta, _128kHzAssertion, ref start_index1, "128kHz");
                // start_index1 is passed by ref, so each assertion check can move it, and the
                // later checks begin where the assertion checks leave it; a failed check returns
                // early, but finally still records both subresults.
                if (!bMsgValid)
                {
                    return bret;
                }

                bMsgValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itesta, _360kHzAssertion, ref start_index1, "360kHz");
                if (!bMsgValid)
                {
                    return bret;
                }

                // itestb holds the configuration result and itesta the negotiated-load result, so
                // the two checks are graded independently once the assertions pass.
                VerifyCFGPkt(itestb, QiPktData, start_index1, stop_index1);

                bool isneg;
                ObjComm.obj_MPPhelper.ValNegoLoadInEacpPkt(ref start_index1, stop_index1, QiPktData.allmgs, start_index, stop_index, itesta, out isneg);

                #endregion Validation
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the finally block still records the
                // subresults.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                testCase.TestId + " --> " + "ValidateTest()" +
                ex.ToString());
            }
            finally
            {
                // Also runs on early return and after a logged exception, so the main result
                // reflects whatever itesta and itestb hold at that point.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itesta, itestb });
            }

            return bret;
        }

        private void VerifyCFGPkt(QITestResult itest, QIvalidationhelper QiPktData, int start_index, int stop_index)
        {
            try
            {
                // The message type packs the group code into the high byte and the subtype into
                // the low byte, as MsType << 8 | GSType.
                QIMsg r1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs,
                  (MsgType)(MsType.GROUP_SPECIFIC << 8 | GSType.CFG), start_index, stop_index);
                if (r1 != null)
                {
                    double Windowsize = ObjComm.obj_MPPhelper.GetQIdecodedElement(r1.iMsgElements, MsgDecodedEnum.MPP_FOD_MEAS_WINDOW_SIZE).DecodedVal;
                    double WindowOffset = ObjComm.obj_MPPhelper.GetQIdecodedElement(r1.iMsgElements, MsgDecodedEnum.MPP_FOD_MEAS_WINDOW_OFFSET).DecodedVal;
                    // Both values must match exactly: a window of 32 with an offset of 8 fails, as
                    // does any pair other than exactly 32 and 16.
                    if (Windowsize == 32 && WindowOffset == 16)
                    {
                        itest.UpdateTestResult(TestResult.TR_PASS);
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.TR_FAIL);
                    }
                    // Capture Primary data for Cfg packet
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, r1, "Configuration found at " +
                        StaticHelpers.FormatTime(r1.dStartTime, Units.MILLI) +
                        "\n" + string.Format("Measured value: Window size: {0}ms, Window offset: {1}ms.", Windowsize, WindowOffset));
                }
                else
                {
                    // A missing configuration packet counts as inconclusive, so the subtest is
                    // aborted rather than failed.
                    itest.UpdateTestResult(TestResult.TR_ABORTED);
                    itest.UpdateTestDesc("[INC] PRx failed to send configuration packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestId + " --> " + System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex.ToString());
            }
        }

    }
}
