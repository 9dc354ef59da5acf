/*
 * Runs one cloak-phase test case against the tester and then judges the captured Qi traffic.
 * ExecuteTestcase starts the service, triggers the MPP test case, waits for messages and stores
 * them in one validation helper. ValidateTest reads that helper and picks the FSK or ASK variant
 * by the test case enum. Both variants check the 128kHz and 360kHz assertions, run the shared
 * CommonCheckCase chain up to the Report packet, then check the PTx response type and the later
 * steps. A start index StInd is passed from check to check and moves forward through the message
 * list, bounded by the stop index SpInd, and every sub-result is merged into the main result in a
 * finally block.
 */
using AppFrameWork;

using DorvoNor;

using WelvoTra.MPP_Development;

using QiDataResultsModel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PRX_CPX_CLOAK_ILLEGAL_RESPONSE : TCExecutionAbstract
    {

        /// <summary>
        /// Both assertion fields are reassigned from the helper's tcParams at the start of each
        /// variant, so they only hold values for the validation in progress.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// -1 means no device identifier has been read. The ASK variant stores its first PTx XID
        /// reading here and passes it to the second reading as the value to compare against.
        /// </summary>
        double NegDeviceIdentifier = -1;

        /// <summary>
        /// ObjComm comes from the shared tester configuration, and the helper list starts empty.
        /// ExecuteTestcase adds to the list, and ValidateTest reads only its first entry.
        /// </summary>
        public MPP_PRX_CPX_CLOAK_ILLEGAL_RESPONSE()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
        }

        public override void PreExecutionCheck()
        {

        }

        #region Execution
        public override bool ExecuteTestcase()
        {
            bool isPass = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait time grows with the number of selected test cases, so selecting three cases
            // gives three times TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC seconds.
            int TCWaitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType coilType = CoilType.COIL_CERTIFIED;
            ObjComm.startTestCase_MPP(8, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Cloak_Phase, false);
            ObjComm.waitforvalidMsgs(10, TCWaitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // All captured messages go into a single helper tagged with the H-field power transfer
            // subtest and a certified coil. This is the only helper that ValidateTest inspects.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.RHM_QAPower_Transfer_H_Field, coilType));
            ObjComm.Stop_Service(testCase.TestId);
            // The outcome is carried by testCase.TestResultObject, which is set during validation,
            // not by this return value.
            return isPass;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        #endregion Execution

        #region Validation
        public override bool ValidateTest()
        {
            bool isPass = false;
            // An empty list means execution stored no capture, so the result becomes INCONCLUSIVE
            // with a hint to check the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only these two enums are handled. Any other test case skips both validators and
                // only re-applies the result it already has.
                if (testCase.TestCaseEnum == TestCaseNames.CPX_CLOAK_FSK_ILLEGAL_RESPONSE)
                {
                    ValidateSubtestTC1(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                else if (testCase.TestCaseEnum == TestCaseNames.CPX_CLOAK_ASK_ILLEGAL_RESPONSE)
                {
                    ValidateSubtestTC2(testCase.TestResultObject, qIvalidationhelpers[0]);
                }

                // By this point the chosen validator has merged its sub-results into
                // TestResultObject through UpdateMainTestRes. This call re-applies the combined
                // result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isPass;
        }

        /// <summary>
        /// The real checks live in ValidateSubtestTC1 and ValidateSubtestTC2, which ValidateTest
        /// calls directly, so this override reports success without inspecting anything.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isPass = true;
            return isPass;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            //nothing to do for now
        }

        /// <summary>
        /// FSK variant, with eight sub-results. The PTx must answer the Report packet with a NAK,
        /// and after a later FOD_Status assertion there must be no ASK cloak response and a valid
        /// signal strength packet.
        /// </summary>
        public bool ValidateSubtestTC1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isPass = false;
            QITestResult itest1 = new QITestResult("Verify Power Transfer Phase", 1);
            QITestResult itest2 = new QITestResult("Verify ATN and its response", 2);
            QITestResult itest3 = new QITestResult("Verify FSK Cloak: Coex Mitigation", 3);
            QITestResult itest4 = new QITestResult("Verify ASK CLOAK and its response", 4);
            QITestResult itest5 = new QITestResult("Verify 3 cycles of tcloak-cloak ping with Response", 5);
            QITestResult itest6 = new QITestResult("Validate REPORT[PRx ID] or ASK Cloak/force and response", 6);
            QITestResult itest7 = new QITestResult("Verify No ASK cloak response for cloak Ping", 7);
            QITestResult itest8 = new QITestResult("Validate Signal strength packet", 8);
            try
            {
                // StInd starts at the beginning of the capture and each check moves it forward.
                // SpInd is the capture's stop index and bounds every search.
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                // Both assertion checks write into itest1. If either fails the method returns
                // early, but the finally block still merges all eight sub-results, and the ones
                // that never ran keep their initial state.
                isPass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (!isPass)
                    return isPass;

                isPass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                if (!isPass)
                    return isPass;

                // CommonCheckCase fills itest1 to itest6 and returns the Report packet only if the
                // whole chain reaches it. A null result leaves itest6 to itest8 as they are.
                QIMsg Report = CommonCheckCase(QiPktData, itest1, itest2, itest3, itest4, itest5, itest6, ref StInd, SpInd);
                if (Report != null)
                {
                    // StInd becomes the index of the PTx response on success and -1 otherwise,
                    // which blocks the later steps.
                    StInd = ValidateReportResponse(QiPktData, itest6, Report, MsgType.qi_msg_NAK);
                    if (itest6.TestResult == TestResult.PASS && StInd != -1)
                    {
                        // The search keeps only FOD_Status assertions strictly between the
                        // response and the stop index, and the first one starts the no-ASK-cloak
                        // check. For example, with the response at 40, SpInd at 100 and assertions
                        // at 35, 52 and 60, it picks 52.
                        List<AssersionMsg> Assertions = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.FOD_Status);
                        if (Assertions?.Count > 0)
                        {
                            StInd = Assertions[0].iMsgInd;
                            // The assertion returned here is the input for the signal strength
                            // check that follows.
                            AssersionMsg getSignalPkt = ObjComm.obj_MPPhelper.VerifyNoASKCloakRec(QiPktData, itest7, StInd, SpInd);
                            ObjComm.obj_MPPhelper.VerifySIGPktRec(QiPktData, getSignalPkt, itest8, StInd, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            itest7.UpdateTestResult(TestResult.INCONCLUSIVE);
                            itest7.UpdateTestDesc("[INC]:PTx failed to send cloak ping after Nak response for Report");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and isPass keeps whatever value it had
                // last.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3, itest4, itest5, itest6, itest7, itest8 });
            }
            return isPass;
        }

        /// <summary>
        /// ASK variant, with ten sub-results. itest1 is shared by the assertion checks and the
        /// first PTx XID reading, the Report must get an invalid response, and the XID identifier
        /// must differ after cloak.
        /// </summary>
        public bool ValidateSubtestTC2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isPass = false;
            QITestResult itest1 = new QITestResult("Verify Power Transfer Phase", 1);
            QITestResult itest2 = new QITestResult("Verify Power Transfer Phase", 2);
            QITestResult itest3 = new QITestResult("Verify ATN and its response", 3);
            QITestResult itest4 = new QITestResult("Verify FSK Cloak: Coex Mitigation", 4);
            QITestResult itest5 = new QITestResult("Verify ASK CLOAK and its response", 5);
            QITestResult itest6 = new QITestResult("Verify 3 cycles of tcloak-cloak ping with Response", 6);
            QITestResult itest7 = new QITestResult("Validate REPORT[PRx ID] or ASK Cloak/force and response", 7);
            QITestResult itest8 = new QITestResult("Validate PTx XID Identifier", 8);
            QITestResult itest9 = new QITestResult("Verify No ASK cloak response for cloak Ping", 9);
            QITestResult itest10 = new QITestResult("Validate Signal strength packet", 10);
            try
            {
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                isPass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (!isPass)
                    return isPass;

                isPass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                if (!isPass)
                    return isPass;

                // This first reading only needs to find the identifier, and -1 stops the rest of
                // the chain. StInd is passed by ref, but VerifyPTxXID does not move it.
                NegDeviceIdentifier = VerifyPTxXID(itest1, QiPktData, ref StInd, SpInd);

                if (NegDeviceIdentifier != -1)
                {
                    // The shared chain gets itest2 to itest7 here, so each step is numbered one
                    // higher than in the FSK variant.
                    QIMsg Report = CommonCheckCase(QiPktData, itest2, itest3, itest4, itest5, itest6, itest7, ref StInd, SpInd);
                    if (Report != null)
                    {
                        StInd = ValidateReportResponse(QiPktData, itest7, Report, MsgType.qi_msg_invalid_response);
                        if (itest7.TestResult == TestResult.PASS && StInd != -1)
                        {
                            // This second reading compares against the first. Matching identifiers
                            // give FAIL and different ones give PASS, and the following checks
                            // start from the Report response index.
                            VerifyPTxXID(itest8, QiPktData, ref StInd, SpInd, refdeviceId: NegDeviceIdentifier);
                            if (itest8.TestResult == TestResult.PASS)
                            {
                                // Unlike the FSK variant, there is no FOD_Status search here, so
                                // the no-ASK-cloak check starts directly at the Report response.
                                AssersionMsg getSignalPkt = ObjComm.obj_MPPhelper.VerifyNoASKCloakRec(QiPktData, itest9, StInd, SpInd);
                                ObjComm.obj_MPPhelper.VerifySIGPktRec(QiPktData, getSignalPkt, itest10, StInd, testCase.m_MeasurementObj);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3, itest4, itest5, itest6, itest7, itest8, itest9, itest10 });
            }
            return isPass;
        }

        /// <summary>
        /// Finds the first PTx identification Get request between StInd and SpInd, then its data
        /// response, and reads Basic_Device_identifier from that response. With refdeviceId at -1
        /// it only checks that the identifier is present; otherwise it compares the two values. It
        /// returns the identifier, or -1 if nothing was read.
        /// </summary>
        private double VerifyPTxXID(QITestResult itest, QIvalidationhelper QiPktData, ref int StInd, int SpInd, double refdeviceId = -1)
        {
            double deviceId = -1;
            try
            {
                QIMsg ExpMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.get_data_request, MsgDecodedEnum.PTx_Identification_Packet, 0, out _, StInd, SpInd, false);
                if (ExpMsg != null)
                {
                    QIMsg ExpMsgRes = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, ExpMsg, MsgDecodedEnum.Data_Response, MsgDecodedEnum.Data_Response);
                    if (ExpMsgRes != null && ExpMsgRes.iMsgElements?.Count > 0)
                    {
                        var obj = ObjComm.obj_MPPhelper.GetQIdecodedElement(ExpMsgRes.iMsgElements, MsgDecodedEnum.Basic_Device_identifier);
                        // If the element is missing, this cast throws, the catch logs the
                        // exception, deviceId stays -1 and itest is left unset.
                        deviceId = (double)obj?.DecodedVal;

                        if (refdeviceId == -1)
                        {
                            itest.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, ExpMsgRes, "PTx XID found at " + ExpMsgRes.dStartTime.FormatTime());
                        }
                        else
                        {
                            // If the first reading is 5 and the second is 5, the result is FAIL.
                            // If the first is 5 and the second is 7, the result is PASS.
                            itest.UpdateTestDesc(string.Format("PTx Device Identifier: 1st: {0}, 2nd: {1}", refdeviceId, deviceId));
                            if (refdeviceId == deviceId)
                            {
                                itest.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, ExpMsgRes, "[FAIL] PTx failed to set the Basic Device Identifier at " + ExpMsgRes.dStartTime.FormatTime());
                            }
                            else
                            {
                                itest.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, ExpMsgRes, "PTx XID found at " + ExpMsgRes.dStartTime.FormatTime() + "\nPTx XID Identifiers were different before and after entry of Cloak");
                            }
                        }
                    }
                    else
                    {
                        // The request was found but the PTx gave no usable data response.
                        itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest.UpdateTestDesc("PTx failed to send Get/PTx XID packet");
                    }
                }
                else
                {
                    // No Get request for the PTx identification was found, so the failing side is
                    // the PRx.
                    itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest.UpdateTestDesc("PRx failed to send Get/PTx XID packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return deviceId;
        }

        /// <summary>
        /// Finds the PTx response to the Report packet and compares its message type with the
        /// expected type. It returns the response's index when they match and -1 in every other
        /// case, including an exception.
        /// </summary>
        private int ValidateReportResponse(QIvalidationhelper QiPktData, QITestResult itest6, QIMsg Report, MsgType responseType)
        {
            int StInd = -1;
            try
            {
                QIMsg ReportResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, Report, MsgDecodedEnum.Data_Response, MsgDecodedEnum.Data_Response);
                if (ReportResponse?.msgType == responseType)
                {
                    StInd = ReportResponse.iMsgInd;
                    itest6.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, ReportResponse, $"PTx Responded {responseType} for Report packet at {ReportResponse.dStartTime.FormatTime()}");
                }

                else
                {
                    itest6.UpdateTestResult(TestResult.FAIL);
                    // The timestamp comes from the response if there is one, and from the Report
                    // packet otherwise.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, Report, $"[FAIL] PTx failed to respond {responseType} for Report at {(ReportResponse ?? Report).dStartTime.FormatTime()}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return StInd;
        }

        /// <summary>
        /// Runs the shared steps in order: PT phase, ATN with DSR poll, FSK and ASK cloak, three
        /// cloak cycles, then an ATN and the Report or cloak/force check. Each step runs only if
        /// the one before succeeded, and StInd is moved forward along the way. itest6 receives both
        /// the final ATN check and the Report check.
        /// </summary>
        private QIMsg CommonCheckCase(QIvalidationhelper QiPktData, QITestResult itest1, QITestResult itest2, QITestResult itest3, QITestResult itest4, QITestResult itest5, QITestResult itest6, ref int StInd, int SpInd)
        {
            QIMsg Report = null;
            try
            {
                bool isPass = false;
                (isPass, StInd) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, StInd, SpInd, false, true);
                if (isPass)
                {
                    StInd = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest2, StInd, SpInd, Constants_MPP_TPT.PTphasePkts, false, MsgCategory.DSR, strippedAssersion: false);
                    if (StInd != -1)
                    {
                        isPass = ObjComm.obj_MPPhelper.ValidateFSK_ASK_Cloak(QiPktData, itest3, itest4, ref StInd, SpInd);
                        if (isPass)
                        {
                            (isPass, StInd) = ObjComm.obj_MPPhelper.Verify3CycleCloakPassRec(QiPktData, itest5, StInd, SpInd);
                            if (isPass)
                            {
                                // StInd2 only signals success. StInd stays at the end of the three
                                // cloak cycles, so the Report search starts from there.
                                int StInd2 = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest6, StInd, SpInd, new List<MsgType> { MsgType.qi_msg_ATN }, true, MsgCategory.DSR, strippedAssersion: false);
                                if (StInd2 != -1)
                                {
                                    Report = ValidateReportPRxID(QiPktData, itest6, ref StInd);

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return Report;
        }

        /// <summary>
        /// Finds the message whose index is StInd. From there it looks for the first later DSR
        /// Report with Basic_Request_Remembered equal to 2, and the first later DSR ATN with Fn
        /// equal to 1. A Report wins and is returned with StInd moved to it, an ATN triggers the
        /// cloak/force response check, and if neither exists the result is INCONCLUSIVE.
        /// </summary>
        private QIMsg ValidateReportPRxID(QIvalidationhelper QiPktData, QITestResult itest6, ref int StInd)
        {
            QIMsg Report = null;
            try
            {
                int index = -1;
                // A ref parameter cannot be used inside a lambda, so the index is copied into a
                // local first.
                int temp = StInd;
                // If no message has this index, index is -1, and indexing the list with it inside
                // the predicates throws. The catch then logs the exception and null is returned.
                index = QiPktData.qIMsgs.FindIndex(x => x.iMsgInd == temp);
                var Ind2Msg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.qi_msg_report && x.dStartTime > QiPktData.qIMsgs[index].dStartTime && x.msgCategory == MsgCategory.DSR && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Basic_Request_Remembered)?.DecodedVal == 2);
                var FailMsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.qi_msg_ATN && x.dStartTime > QiPktData.qIMsgs[index].dStartTime && x.msgCategory == MsgCategory.DSR && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Fn)?.DecodedVal == 1);
                if (Ind2Msg != null)
                {
                    StInd = Ind2Msg.iMsgInd;
                    Report = Ind2Msg;
                }
                else if (FailMsg != null)
                {
                    // In this branch Report stays null, so the caller skips the response checks,
                    // and itest6's result comes from ValidateATNASKResponse alone.
                    ValidateATNASKResponse(QiPktData, itest6, index);
                }
                else
                {
                    itest6.UpdateTestResult(TestResult.INCONCLUSIVE);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, QiPktData.qIMsgs[index], "[INC] PRx failed to send either cloak/force or Report packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return Report;
        }

        /// <summary>
        /// Collects every DSR ATN after index, each of which must get an invalid response. The
        /// first ATN with any other response, or with no response, makes the result INCONCLUSIVE.
        /// For example, if there are three ATNs and the second has no response, the loop stops
        /// there.
        /// </summary>
        private void ValidateATNASKResponse(QIvalidationhelper QiPktData, QITestResult itest6, int index)
        {
            try
            {
                var msgs = QiPktData.qIMsgs.FindAll(x => x.dStartTime > QiPktData.qIMsgs[index].dStartTime && x.msgCategory == MsgCategory.DSR && x.msgType == MsgType.qi_msg_ATN);
                QIMsg NotOkMsg = null;
                // FindAll returns a list rather than null. This list is not empty here, because
                // the caller only comes here after finding a matching DSR ATN after the same
                // index.
                if (msgs != null)
                {
                    foreach (var msg in msgs)
                    {
                        var resmsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, msg, MsgDecodedEnum.Data_Response, MsgDecodedEnum.Data_Response);
                        if (resmsg?.msgType != MsgType.qi_msg_invalid_response)
                        {
                            NotOkMsg = msg;
                            break;
                        }
                    }
                    string temp = string.Empty;
                    if (NotOkMsg == null)
                    {
                        itest6.UpdateTestResult(TestResult.PASS);
                        temp = "[PASS] PTx responded ATN for all ASK Cloak after cloak/force";
                    }
                    else
                    {
                        itest6.UpdateTestResult(TestResult.INCONCLUSIVE);
                        temp = "[INC] PTx failed to respond ATN for all ASK Cloak after cloak/force";
                    }
                    // The mapping covers the time from the first collected ATN to the last one.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, msgs.First().GlobalPktIndex, msgs.First().dStartTime, msgs.Last().dStartTime, temp);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion

    }
}
