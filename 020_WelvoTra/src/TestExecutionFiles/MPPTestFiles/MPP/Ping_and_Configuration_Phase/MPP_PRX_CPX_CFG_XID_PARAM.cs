/*
 * Validates the identification and configuration sequence for two test cases: an XID after the ID
 * packet at 128kHz, and an EPT/rep re-ping followed by an XID at 360kHz. The constructor registers
 * the expected phase packets and sets static MPP_Helper flags. ExecuteTestcase captures messages
 * once if the case is selected, and ValidateTest chooses ValidateSubtestTC1 or ValidateSubtestTC2
 * by test case enum. Each validator bounds its searches with start and stop indexes into the
 * captured list and merges its sub-results into the test case result in a finally block.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
{
    class MPP_PRX_CPX_CFG_XID_PARAM : TCExecutionAbstract
    {
        /// <summary>
        /// Assertion markers copied from the capture's tcParams; each validator resets both first,
        /// so values from an earlier run never carry over.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_CPX_CFG_XID_PARAM()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // These are static MPP_Helper settings, so they apply to every test that shares the
            // helper.
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.updatePhaseType = true;
            // Builds the expected ID/configuration phase packet list for PowerControl and
            // registers it with 128kHz XCV phase parameters before any capture starts.
            List<PacketDataModel> ExpPkts = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.PowerControl);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq128KHZ, Phase_Type.XCV_PhaseType, ExpPkts, true);
        }

        public override void PreExecutionCheck()
        {
        }
        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            int timeout = MPP_Development.Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // An unselected case still starts and stops the service but stores no capture, so
            // ValidateTest reports it as inconclusive.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Ping_Phase_1s, false);
                ObjComm.waitforvalidMsgs(10, timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only these two enum values are validated; any other case just re-applies its
                // current result.
                if (testCase.TestCaseEnum == TestCaseEnum.PRX_CPX_CFG_XID_PARAM_UNBLOCK_CONFIG_033)
                {
                    ValidateSubtestTC1(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                else if (testCase.TestCaseEnum == TestCaseEnum.PRX_CPX_CFG_XID_PARAM_UNBLOCK_BLOCK_CONFIG_034)
                {
                    ValidateSubtestTC2(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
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
        /// Validation for this class runs through ValidateSubtestTC1 and ValidateSubtestTC2; this
        /// override checks nothing and returns true.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = true;
            return status;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        #region [TC1&2]

        public bool ValidateSubtestTC1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            _128kHzAssertion = null; _360kHzAssertion = null;
            bool status = false;
            QITestResult itest1 = new QITestResult("Verify ID packet follows the Sequence : SIG - ID - XID", 1);
            QITestResult itest2 = new QITestResult("Verify XID Packet Format", 2);
            try
            {
                int _128StInd = 0;
                // The XID search runs from the 128kHz assertion index to the end of the capture.
                int _128SpInd = QiPktData.allmgs.Count;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool b_assertion_check = false;
                //Verify pre assertion
                b_assertion_check = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref _128StInd, "128kHz", true);
                if (!b_assertion_check) return status;

                //[128KHZ - Expected- msgXID, MsgXID_Format]
                QIMsg xid_beforeMatch_HC = ObjComm.obj_MPPhelper.ValidateXIDSequence(QiPktData.allmgs, _128StInd, _128SpInd, itest1);
                // XID format is checked only when the sequence check returns an XID packet;
                // otherwise itest2 keeps its initial state.
                if (xid_beforeMatch_HC != null)
                {
                    ObjComm.obj_MPPhelper.ValidateXIDSelectorParam(itest2, xid_beforeMatch_HC, testCase.m_MeasurementObj);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Runs on early return as well, so both sub-results are merged even if only the
                // assertion check ran.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2 });
            }
            return status;
        }
        public bool ValidateSubtestTC2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
           _128kHzAssertion = null; _360kHzAssertion = null;
            bool status = false;
            QITestResult itest1 = new QITestResult("Verify EPT/rep Packet", 1);
            QITestResult itest2 = new QITestResult("Verify ID packet follows the Sequence : SIG - ID - XID", 2);
            QITestResult itest3 = new QITestResult("Verify XID Packet Format", 3);
            try
            {
                int _128StInd = 0;
                // _360StInd starts at the capture count, so the EPT/rep search reaches the end of
                // the capture unless the 360kHz check moves it; the XID search always runs to the
                // end.
                int _360StInd = QiPktData.allmgs.Count;
                int _360SpInd = QiPktData.allmgs.Count;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool b_assertion_check = false;
                //Verify pre assertion
                b_assertion_check = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref _128StInd, "128kHz", true);
                if (!b_assertion_check) return status;

                //Verify post assertion
                ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _360kHzAssertion, ref _360StInd, "360kHz", true);

                //[128kHz - Expected- msgEPTRep]
                VerifyEPTRepPkt(testobj, QiPktData, itest1, _128StInd, _360StInd);

                // The XID checks depend only on whether tcParams holds a 360kHz assertion.
                if (_360kHzAssertion != null)
                {
                    //[360KHZ - Expected- msgXID, MsgXID_Format]
                    QIMsg xid_HC = ObjComm.obj_MPPhelper.ValidateXIDSequence(QiPktData.allmgs, _360StInd, _360SpInd, itest2);
                    if (xid_HC != null)
                    {
                        ObjComm.obj_MPPhelper.ValidateXIDSelectorParam(itest3, xid_HC, testCase.m_MeasurementObj);
                    }
                }                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Merges all three sub-results on every path, including the early return after a
                // failed 128kHz check, when itest2 and itest3 may not have been evaluated.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3 });
            }
            return status;
        }
        /// <summary>
        /// Searches the window for an End_Power_Transfer carrying the repeat-ping error code. If
        /// found, it sets PASS and maps the packet with its start time; if missing, it sets FAIL.
        /// </summary>
        private void VerifyEPTRepPkt(QITestResult testobj, QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int _360StInd)
        {
            QIMsg msg = null; QIMsgElement elem_ept;
            msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EEPErrorCode_0x88,
                                                                                 (int)EEPErrorCode.repeat_ping_with_specified_protocol_begins_at_the_next_message_if_repeat_is_set,
                                                                                 out elem_ept, StInd, _360StInd, true, MsgCategory.ALL);
            if (msg != null)
            {
                itest1.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, msg, "PRx requests re-ping using EPT/rep Packet at " + StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS));
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("PRx failed to initiate EPT/rep request");
            }
        }
        #endregion

    }
}
