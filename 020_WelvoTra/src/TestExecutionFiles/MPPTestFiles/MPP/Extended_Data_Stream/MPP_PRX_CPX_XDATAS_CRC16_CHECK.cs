/*
 * Runs one compliance test case that checks how a receiver answers extended-data authentication
 * exchanges, then grades the captured traffic. The constructor reads the tester configuration and
 * the EDS support flag. ExecuteTestcase captures one message set into qIvalidationhelpers, and
 * ValidateTest passes it to ValidateSubTest. ValidateSubTest moves a start index toward a stop
 * index through assertion, EDS, power-transfer and ATN checks, then hands each authentication
 * window to PassCriteriaAuth, which calls VerifySADCOpenClose, which calls VerifySDSRResponse.
 * Results collect in four QITestResult fields and are merged in a finally block, so partial runs
 * still report.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{

    public class MPP_PRX_CPX_XDATAS_CRC16_CHECK : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the second-pass results: the negative check after the first authentication when no
        /// ping was detected, and the whole repeated pass when one was.
        /// </summary>
        private QITestResult itest1 = new QITestResult("Verify PRx reports ERR_CRC on 2nd Auth response", 2);
        /// <summary>
        /// Holds the first-pass results, including a failed 360kHz assertion that ends validation
        /// early.
        /// </summary>
        private QITestResult Auth1Itest = new QITestResult("Verify PRX CRC value matches with PTX CRC value on 1st Auth response", 1);
        /// <summary>
        /// Extended-data results for each pass; their sub-results are reported only once their
        /// TestResult has moved off NotTested.
        /// </summary>
        private QITestResult EDSAuth1 = new QITestResult();
        private QITestResult EDSAuth2 = new QITestResult();
        /// <summary>
        /// Set once in the constructor; when false, both ExecuteTestcase and ValidateTest do
        /// nothing and return false.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        /// <summary>
        /// Set when a ping-detected assertion falls inside the capture window; it skips the
        /// first-pass negative check and enables the second pass.
        /// </summary>
        private bool isAuth2InitiatedWithDP = false;

        public MPP_PRX_CPX_XDATAS_CRC16_CHECK()
            : base()
        {
            // ObjComm must be assigned before the support query below, which goes through its MPP
            // helper.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.EDS, null);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool BoolRet = false;
            if (IS_AUTH_SUPPORTED)
            {
                // The service is started before the test case is sent and stopped only after the
                // capture has been collected.
                ObjComm.Start_Service(testCase.TestId, null, false, (int)Auth_Retry.BASE);

                // The wait scales with the number of selected test cases; for example, a per-test
                // constant of 20 s with 3 test cases selected gives a 60 s timeout.
                int iTimeOut = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                // Asks the tester to answer with the IMMEDIATE_ACK_ERR_CRC16 response type during
                // the named EDS/cloak phase.
                ObjComm.startTestCase_MPP((int)RESP_TYPE.IMMEDIATE_ACK_ERR_CRC16, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Test_EDS_CLOAK_SET_No_AUTHENTICATION_Sol_RESPONSE, true);
                ObjComm.waitforvalidMsgs(10, iTimeOut, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The whole capture becomes a single helper; ValidateTest only ever reads the
                // first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT, testCase.TestResultObject.TestCoilType));

                ObjComm.Stop_Service(testCase.TestId);
            }
            return BoolRet;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool BoolRet = false;
            if (IS_AUTH_SUPPORTED)
            {
                // An empty list means nothing was captured, so the result is INCOMPLETE rather
                // than FAIL.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes back the result that ValidateSubTest aggregated into the same
                    // TestResultObject.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return BoolRet;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool is_success = false;
            try
            {
                int StIndex = 0;
                // SpIndex may be cut short at a ping-detected assertion, while SpIndex_Orig bounds
                // the first authentication packets and may instead be narrowed to an acknowledge
                // assertion.
                int SpIndex = QiPktData.tcParams.TestStopInd;
                int SpIndex_Orig = QiPktData.tcParams.TestStopInd;

                //Validate 360kHz Assertion first
                AssersionMsg o_360kHz_assersion = QiPktData.tcParams._360kHzAssertion;
                bool assertion_status = false;
                // CheckForAssertionStatus advances StIndex by ref past the 360kHz assertion; on
                // failure the method returns false, but the finally block still merges the
                // results.
                assertion_status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(Auth1Itest, o_360kHz_assersion, ref StIndex, "360kHz");
                if (!assertion_status)
                {
                    return is_success;
                }

                // check for ping detected assertion, if ping detected mapped directly to same test case
                AssersionMsg PingDetectedAssersion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > StIndex && x.iMsgInd < SpIndex && (x.msgType == (int)AssertionTypes.Assert_Ping_Detected));

                if (PingDetectedAssersion != null)
                {
                    isAuth2InitiatedWithDP = true;
                    SpIndex = PingDetectedAssersion.iMsgInd;
                }

                // ValidateEDS advances StIndex by ref, so each later check starts after the EDS
                // exchange.
                ObjComm.obj_MPPhelper.ValidateEDS(EDSAuth1, QiPktData, ref StIndex, SpIndex);

                (bool iSeqCorrect, int index) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, Auth1Itest, StIndex, SpIndex, false);
                assertion_status = iSeqCorrect;
                StIndex = index;

                if (assertion_status)
                {
                    // The window for the first authentication packets ends at this acknowledge
                    // assertion if one exists, otherwise at the original stop. For example, with a
                    // stop of 400, a ping at 300 and an acknowledge at 250, packets are taken up
                    // to 250.
                    AssersionMsg QIACDAsserionobj = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > StIndex && x.iMsgInd < SpIndex && (x.msgType == (int)AssertionTypes.Assert_InitiateAuthQIAcknowledgeResponseDetected));
                    if (QIACDAsserionobj != null)
                    {
                        SpIndex_Orig = QIACDAsserionobj.iMsgInd;
                    }

                    // A result of -1 means the ATN/DSR poll sequence was not found, and the
                    // authentication packet check is skipped.
                    StIndex = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, Auth1Itest, StIndex, SpIndex, Constants_MPP_TPT.PTphasePkts, false, MsgCategory.Type15_to_Type4);

                    if (StIndex != -1)
                    {
                        var PRxMsgs = new List<QIMsg>();
                        // The list passed in is the one PassCriteriaAuth searches next.
                        var AuthenticationPktsPRx = ObjComm.obj_MPPhelper.GetAuthPktsPRx(QiPktData, StIndex, SpIndex_Orig, PRxMsgs);
                        // The first pass expects an ACK status; the returned index is that of the
                        // matched packet, or StIndex unchanged if none matched.
                        StIndex = PassCriteriaAuth(StIndex, SpIndex_Orig, PRxMsgs, true, Auth1Itest);

                        // Negative assertion for Auth1
                        // if Auth was initiated with DP do not check for neg asserion and move to Auth2 Column
                        if (!isAuth2InitiatedWithDP)
                        {
                            // The negative check looks for a further ATN sequence after the first
                            // authentication and records it in itest1, where an ERR_CRC status is
                            // expected.
                            StIndex = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest1, StIndex, SpIndex, Constants_MPP_TPT.PTphasePkts, false, MsgCategory.Type15_to_Type4);

                            if (StIndex != -1)
                            {
                                var PRxMsgsNeg = new List<QIMsg>();
                                var NegSADCPktsPRx = ObjComm.obj_MPPhelper.GetAuthPktsPRx(QiPktData, StIndex, SpIndex, PRxMsgsNeg);
                                StIndex = PassCriteriaAuth(StIndex, SpIndex, PRxMsgsNeg, false, itest1);
                            }
                        }
                    }
                }

                if (isAuth2InitiatedWithDP && PingDetectedAssersion != null)
                {
                    // UpdatePingDetectedAssr returns fresh 128kHz and 360kHz assertions for the
                    // repeated pass and rewrites TestStopInd by ref.
                    var (dp, id) = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, PingDetectedAssersion.iMsgInd, ref QiPktData.tcParams.TestStopInd);
                    QiPktData.tcParams._128kHzAssertion = dp;
                    QiPktData.tcParams._360kHzAssertion = id;

                    // The capture is scanned again from its beginning up to the updated stop
                    // index.
                    StIndex = 0;
                    SpIndex = QiPktData.tcParams.TestStopInd;

                    assertion_status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, QiPktData.tcParams._360kHzAssertion, ref StIndex, "360kHz");
                    if (!assertion_status)
                        return is_success;

                    //validate repeated test case parameters
                    ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, itest1, testCase, false);

                    ObjComm.obj_MPPhelper.ValidateEDS(EDSAuth2, QiPktData, ref StIndex, SpIndex);

                    (assertion_status, index) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, StIndex, SpIndex, false);
                    StIndex = index;

                    if (assertion_status)
                    {
                        StIndex = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest1, StIndex, SpIndex, Constants_MPP_TPT.PTphasePkts, false, MsgCategory.Type15_to_Type4);

                        if (StIndex != -1)
                        {
                            var PRxMsgsNeg = new List<QIMsg>();
                            var NegSADCPktsPRx = ObjComm.obj_MPPhelper.GetAuthPktsPRx(QiPktData, StIndex, SpIndex, PRxMsgsNeg);
                            // Second-pass packets are graded into itest1 against an ERR_CRC
                            // status.
                            StIndex = PassCriteriaAuth(StIndex, SpIndex, PRxMsgsNeg, false, itest1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level; is_success stays false, and the finally
                // block still runs.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info, ((testCase.TestId) + " --> ValidateSubTest()") + ex);
            }
            finally
            {
                List<QITestResult> ListRes = new List<QITestResult>();

                // The order here, first-pass EDS, Auth1Itest, second-pass EDS, itest1, is the
                // order in which the results are reported.
                if (EDSAuth1.TestResult != TestResult.NotTested)
                    ListRes.AddRange(EDSAuth1.TestList);
                ListRes.Add(Auth1Itest);
                if (EDSAuth2.TestResult != TestResult.NotTested)
                    ListRes.AddRange(EDSAuth2.TestList);
                ListRes.Add(itest1);

                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, ListRes);
            }
            return is_success;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            return;
        }

        /// <summary>
        /// Passes only when the packet right after msg_start in eds_msgs is an XC error-message
        /// packet whose status code equals response_value. A null msg_start leaves qITest
        /// untouched, and a msg_start that is the last packet gives INCOMPLETE.
        /// </summary>
        private bool VerifySDSRResponse(List<QIMsg> eds_msgs, QIMsg msg_start, double response_value, string response_string, QITestResult qITest)
        {
            bool BoolRet = false;
            try
            {
                if (msg_start != null)
                {
                    if (eds_msgs.IndexOf(msg_start) != eds_msgs.Count - 1)
                    {
                        QIMsg msg_next = eds_msgs[eds_msgs.IndexOf(msg_start) + 1];
                        // A missing status element makes the null-conditional comparison false, so
                        // it is graded FAIL.
                        if (msg_next.msgType == (int)PRx.ExtdnDataXCErrMsgType && ObjComm.obj_MPPhelper.GetQIdecodedElement(msg_next.iMsgElements, MsgDecodedEnum.ExtdnDataXCStatusCode)?.DecodedVal == response_value)
                        {
                            BoolRet = true;
                            qITest.UpdateTestResult(TestResult.PASS);
                            qITest.UpdateTestDesc(string.Format("SDSR/{0} response for packet received at {1}s, found at {2}s", response_string, msg_start.dStartTime, msg_next.dStartTime));
                            // Response time is recorded only on a pass, at the reply packet's
                            // start time, as the delay in ms from the start packet to the reply.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ExtdnDataAuthResponseTime, msg_next.dStartTime, (msg_next.dStartTime - msg_start.dStartTime) * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        }
                        else
                        {
                            qITest.UpdateTestResult(TestResult.FAIL);
                            qITest.UpdateTestDesc(string.Format("SDSR/{0} response for packet received at {1}s was not found", response_string, msg_start.dStartTime));
                        }
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.UpdateTestDesc(string.Format("SDSR/{0} response for packet received at {1}s was not found", response_string, msg_start.dStartTime));
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(e));
            }

            return BoolRet;
        }

        /// <summary>
        /// Starting from the given packet, finds the first later SET packet whose session state is
        /// ClosedSAC. It requires SADT packets between the two and then checks the reply after the
        /// close.
        /// </summary>
        private bool VerifySADCOpenClose(List<QIMsg> eds_msgs, QIMsg msg, double response_value, string response_string, QITestResult qITest)
        {
            bool BoolRet = false;
            try
            {
                qITest.UpdateTestDesc(string.Format("SADC/OPEN was found at {0}s", msg.dStartTime));
                // Find returns the first match in list order, so only the earliest close is
                // considered.
                QIMsg msg_close = eds_msgs.Find(x => x.iMsgInd > msg.iMsgInd && x.msgType == (int)PRx.ExtdnDataxcSetType && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.ExtdnDataSessionState)?.DecodedVal == (double)XdataCloakSessionState.ClosedSAC));
                if (msg_close != null)
                {
                    var sadt = ObjComm.obj_MPPhelper.get_sadt(eds_msgs, msg.iMsgInd, msg_close.iMsgInd);
                    if (sadt.Count > 0)
                    {
                        qITest.UpdateTestDesc(string.Format("SADC/CLOSE found at {0}s", msg_close.dStartTime));
                        BoolRet = VerifySDSRResponse(eds_msgs, msg_close, response_value, response_string, qITest);
                        // Maps the capture index and timing to the close packet, not the open one.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest, msg_close);
                    }
                    else
                    {
                        // When no SADT packets are found, only the description changes; the result
                        // is left as it was and false is returned.
                        qITest.UpdateTestDesc(string.Format("SADT packets were not found between SADC/OPEN at {0}s", msg.dStartTime) + string.Format("\nand SADC/CLOSE at {0}s", msg_close.dStartTime));
                    }
                }
                else
                {
                    qITest.UpdateTestDesc("SADC/CLOSE was not found");
                    qITest.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(e));
            }

            return BoolRet;
        }

        /// <summary>
        /// Collects the Type4 SET packets in ErrorReboot state within the inclusive window and
        /// tries each in order until one passes. For example, with candidates at 120 and 180, where
        /// 120 fails and 180 passes, qITest gets the result for 180 and 180 is returned.
        /// </summary>
        private int PassCriteriaAuth(int StIndex, int SpIndex, List<QIMsg> AuthenticationPktsPRx, bool isAuth1, QITestResult qITest)
        {
            try
            {
                List<QIMsg> ERR_SDSs = AuthenticationPktsPRx.FindAll(x => (x.msgType == (int)PRx.ExtdnDataxcSetType) && x.iMsgInd >= StIndex && x.iMsgInd <= SpIndex && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.ExtdnDataSessionState)?.DecodedVal == (double)XdataCloakSessionState.ErrorReboot && x.msgCategory == MsgCategory.Type4);
                bool BoolRet = false;
                QITestResult SADC_OPENINV = new QITestResult();
                QITestResult ExtdnDataXCErrMsgType_OPENERRINV = new QITestResult();
                if (ERR_SDSs.Count > 0)
                {
                    foreach (var msg in ERR_SDSs)
                    {
                        QITestResult temp_testresult = new QITestResult();
                        // ACK is expected on the first pass and ERR_CRC on the second.
                        BoolRet = isAuth1 ? VerifySADCOpenClose(AuthenticationPktsPRx, msg, (double)AckNackType.Ack, "ACK", temp_testresult) : VerifySADCOpenClose(AuthenticationPktsPRx, msg, (double)AckNackType.ErrCRC, "ERR_CRC", temp_testresult);

                        if (BoolRet)
                        { UpdateTestResultsFromAnotherTestResult(SADC_OPENINV, temp_testresult); StIndex = msg.iMsgInd; break; }
                        else
                        {
                            // Each failed candidate is copied into this holder in turn, so its
                            // contents come from the failures when nothing passes.
                            UpdateTestResultsFromAnotherTestResult(ExtdnDataXCErrMsgType_OPENERRINV, temp_testresult);
                            BoolRet = false;
                        }
                    }

                    if (BoolRet)
                        UpdateTestResultsFromAnotherTestResult(qITest, SADC_OPENINV);
                    else
                        UpdateTestResultsFromAnotherTestResult(qITest, ExtdnDataXCErrMsgType_OPENERRINV);
                }
                else
                {
                    // No candidate packet in the window is reported as INCOMPLETE, and StIndex is
                    // returned unchanged.
                    qITest.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.UpdateTestDesc($"[INC]: TPT failed to log SADC[open]");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(e));
            }
            return StIndex;
        }

        /// <summary>
        /// Copies the description, result and capture index/timing from a scratch result into the
        /// reported one.
        /// </summary>
        private void UpdateTestResultsFromAnotherTestResult(QITestResult parentItest, QITestResult childItest)
        {
            try
            {
                parentItest.UpdateTestDesc(childItest.TestDesc);
                parentItest.UpdateTestResult(childItest.TestResult);
                parentItest.Map_TestResult_Index_Timing(childItest.ProtCaptureIndex, childItest.dStartCapTime, childItest.dStopCapTime);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(e));
            }
        }
    }
}
