/*
 * Runs one MPP negotiation-phase test on the tester and then checks the captured traffic for a
 * PLAP command from the emulated PRx. ExecuteTestcase brackets the run with Start_Service and
 * Stop_Service. When the test is selected, it starts the emulation, waits for messages and stores
 * one QIvalidationhelper built from the captured messages. ValidateTest passes that first helper
 * to ValidateSubTest. ValidateSubTest requires the 128kHz assertion and then the 360kHz assertion,
 * checks the negotiation flow between them, and looks for PLAP inside a window that can end early.
 * Both sub-results are merged into the main result in a finally block, so they are posted even
 * when a check returns early.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using CalibLibrary;
using static WelvoTra.MPP_Development.Constants_MPP_TPT;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test
{

    public class TD_1_10_2_10_MPP_PRX_CPX_NEG_SEQ_SEND_RX_PLAP : iTestCase
    {
        #region Variables
        /// <summary>
        /// Shared tester communication object, fetched in the constructor and used by both
        /// execution and validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase only when the test is selected; ValidateTest reads only the
        /// element at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        #endregion

        #region Interface variables
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        /// <summary>
        /// Sets the helper's phase-sequence parameters before any run: both frequencies,
        /// negotiation phase, and no expected packet list.
        /// </summary>
        public TD_1_10_2_10_MPP_PRX_CPX_NEG_SEQ_SEND_RX_PLAP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

            /*Configure Frequency settings for validation. Doconfigure if any changes in the testcase flow*/
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Both, Phase_Type.Negotiation_phase, null, true);
        }

        public bool ExecuteTestcase()
        {
            bool isTestError = false;
            ObjComm.Start_Service(testCase.TestId);

            // The overall wait scales with how many test cases are selected; for example, three
            // selections wait three times the per-test constant.
            var noOfTCSeln = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Development.MPPHelpers.MPP_Helper.noOfTestCaseSel;
            // If the test is not selected, no helper is added, so ValidateTest reports
            // INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _load = CoilType.MPP_CALIBRATION_FIXTURE;

                ObjComm.startTestCase_MPP((int)TestcaseNameTPT.TD_1_10_2_28, (int)MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Phase1_EmulatePRx_at_128Hz_360Hz_after_NegPhase_RxPing, true, 0);
                ObjComm.waitforvalidMsgs(10, noOfTCSeln, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Snapshots the updated messages into the single helper that validation uses.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_CPx, _load));
            }

            // The service is stopped whether or not the test was selected.
            ObjComm.Stop_Service(testCase.TestId);
            return isTestError;
        }
        public bool ValidateTest()
        {
            bool isOk = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the verdict that ValidateSubTest merged into the result object
                // through UpdateMainTestRes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return isOk;
        }


        public bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qiData)
        {
            QITestResult itest0 = new QITestResult("Verify 360kHz negotiation flow", 1);
            QITestResult itest1 = new QITestResult("Verify PRx sends PLAP", 1);
            bool bStatus = false;

            try
            {
                // StInd starts at 0 and is passed by ref, so the second assertion check continues
                // from where the first one left it; the PLAP search window also starts there.
                int StInd = 0;
                int SpInd = qiData.tcParams.TestStopInd;
                _128kHzAssertion = qiData.tcParams._128kHzAssertion;
                _360kHzAssertion = qiData.tcParams._360kHzAssertion;

                // A failed 128kHz assertion ends validation early; the finally block still posts
                // itest0 and itest1.
                bStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest0, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!bStatus)
                {
                    return false;
                }
                bStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest0, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!bStatus)
                {
                    return false;
                }

                // Both bounds are exclusive, so the messages at StInd and SpInd themselves are
                // left out of the negotiation flow check.
                var negPhaseMsgs = qiData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd);
                var _negStatus = ObjComm.obj_MPPhelper.ValidateNegotiationflowCheck(itest0, negPhaseMsgs, false, false);

                // The PLAP search window ends at the first XCE or Extended Identification in the
                // negotiation messages; if neither is present, TestStopInd is kept.
                var stopMessage = negPhaseMsgs.Find(x => x.msgType == MsgType.Extended_Control_Error || x.msgType == MsgType.Extended_Identification);
                if (stopMessage != null)
                {
                    SpInd = stopMessage.iMsgInd;
                }

                // Searches allmgs between StInd and SpInd for a PLAP TPT command and records the
                // outcome into itest1.
                var _SRQ_ENMsg = ObjComm.obj_MPPhelper.ValForNegSeqSRQ_en(itest1, qiData.allmgs, StInd, SpInd, MsgType.TPT_Command, MsgDecodedEnum.PLAP, -1, MsgCategory.Command, null, MeasurementType_TPT.ZOBS);

            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, and the finally block still merges whatever
                // the two sub-results hold.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest0, itest1 });
            }
            return false;
        }
    }
}
