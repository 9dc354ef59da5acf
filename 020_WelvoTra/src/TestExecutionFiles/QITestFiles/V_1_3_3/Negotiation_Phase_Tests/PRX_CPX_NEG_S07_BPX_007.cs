/*
 * Runs a negotiation-phase test that starts a remote test case, captures the logged messages, and
 * checks that the request packet chosen by the test case enum was answered and then followed by
 * data packets. ExecuteTestcase stores the capture in qIvalidationhelpers. ValidateTest hands the
 * first helper to its overload, which gets the field name, expected response and request value
 * from GetRespectiveRequestField and passes them to NegTC_8_3_2. NegTC_8_3_2 finds the matching
 * request, the next End_Power_Transfer and the first request answered with the expected response.
 * ValidationForSRQResponse_NegTC832 then counts the data packets against 64, and
 * ValidateReceivedDataPkts checks each one against an allowed type set. Three QITestResult objects
 * are filled along this path and attached to the parent result in the overload's finally block.
 */
using PacketModuleLib;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class PRX_CPX_NEG_S07_BPX_007 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets shared flags on ModuleHelperTPT and MPP_Helper when the object is built, so they
        /// are already in place before ExecuteTestcase runs.
        /// </summary>
        public PRX_CPX_NEG_S07_BPX_007()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            MPP_Helper.isMultipleCondition = true;
        }

        /// <summary>
        /// Start_Service and Stop_Service always wrap the run, but messages are captured only when
        /// the test case is selected. The returned flag stays false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool b = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase, 2, MPP_Helper.subTestId);
                // The wait estimate scales with the number of selected test cases. With 3
                // selected, for example, it is three _5_MinutesDelay periods. The current
                // iFWmsupdateCount is passed as the previous index.
                ObjComm.waitforvalidMsgs(iInitTimeoutSecs: 10, iEstTimeSecs: ObjComm.QITimingParameters._5_MinutesDelay * MPP_Helper.noOfTestCaseSel, iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: AddStatusMsgs());
                // Each run appends one helper, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return b;
        }

        /// <summary>
        /// With no captured helper the parent is marked eLogError with a rerun message. Otherwise
        /// the overload fills the sub-results, and the parent's current TestResult is passed back
        /// through UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool b = false;

            if (qIvalidationhelpers.Count > 0)
            {
                b = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.eLogError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return b;
        }

        /// <summary>
        /// Three sub-results are built, numbered 1 to 3. The first is rebuilt once the field name
        /// is known, for example "Verify SRQ/rpr is logged" for T006.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b = false;

            QITestResult itest832SRQFSKPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify SRQ/fsk is logged", 1);
            QITestResult itest64Datachk = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify TPT logged 64 data packets", 2);
            QITestResult loggedpktsInSet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify logged data packets are in set (CE, CHS, EPT, PROP, RP8)", 3);

            try
            {
                // An enum outside T001–T016 gives an empty field name, the default MsgType and -1
                // as the request value.
                var (SpecificRequestField, expectedResponse, SRQFSKValue) = GetRespectiveRequestField(testCase.TestCaseEnum);
                itest832SRQFSKPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify " + SpecificRequestField + " is logged", 1);
                b = NegTC_8_3_2(QiPktData, itest832SRQFSKPkt, itest64Datachk, loggedpktsInSet, SRQFSKValue, expectedResponse, SpecificRequestField);
            }
            catch (Exception e)
            {
                // An exception here is logged as a warning and leaves b false, so the finally
                // block attaches only the first sub-result.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Warn, AppFrameWork.StaticHelpers.GetCurrentClassMethodName(e));
            }
            finally
            {
                // b is true whenever a matching request was logged, even if later checks failed.
                // Those failures are held in the sub-results' own states, and the data-count and
                // set results are attached only in that case.
                if (!b)
                    testobj.AddTest(itest832SRQFSKPkt);
                else
                {
                    testobj.AddTest(itest832SRQFSKPkt);
                    testobj.AddTest(itest64Datachk);
                    testobj.AddTest(loggedpktsInSet);
                }
            }

            return b;
        }
        /// <summary>
        /// Returns true as soon as one request with the wanted ReqField value is found in qIMsgs.
        /// Everything else is reported through the three sub-results, not through the return value.
        /// </summary>
        public bool NegTC_8_3_2(QIvalidationhelper QiPktData, QITestResult srqDataPktLogged, QITestResult itest64Datachk,
                                                    QITestResult loggedpktsInSet, int SRQFSKValue, MsgType expectedResponse, string SpecificRequestField)
        {
            bool b = false;
            try
            {
                List<QIMsg> SRQ_FskList = new List<QIMsg>();
                // This is the number of data packets that must follow the answered request.
                int ReqPktsCntToLog = 64;

                // Find returns the earliest match in list order. Entries with no decoded elements
                // are skipped before GetMsgElement is called on them.
                var srq_fsk = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.SRQ_FSK && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ReqField).DecodedVal == SRQFSKValue);
                if (srq_fsk != null)
                {
                    b = true;
                    srqDataPktLogged.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(srqDataPktLogged, srq_fsk, "TPT logged " + SpecificRequestField + " at " + StaticHelpers.FormatTime(srq_fsk.dStartTime, Units.mSec));
                    Boolean Pktfound_cpt = false;

                    // The shutdown is the first End_Power_Transfer in allmgs that starts after
                    // this request ends. It closes the window for every later search.
                    var shutDown = QiPktData.allmgs.Find(x =>x.msgType == MsgType.End_Power_Transfer && x.dStartTime > srq_fsk.dStopTime);
                    if (shutDown != null)
                    {
                        // Collects every matching request from the first one onward that ends no
                        // later than the shutdown starts.
                        SRQ_FskList = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.SRQ_FSK && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ReqField).DecodedVal == SRQFSKValue && x.dStartTime >= srq_fsk.dStartTime && x.dStopTime <= shutDown.dStartTime);
                        for (int i = 0; i < SRQ_FskList.Count; i++)
                        {
                            // GetQImessageResponse is asked for the response to each request using
                            // MsgDecodedEnum.PMCMode. The loop stops at the first response whose
                            // type equals expectedResponse, for example NAK for T002.
                            QIMsg matchingResponse = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, SRQ_FskList[i], MsgDecodedEnum.PMCMode);
                            if (matchingResponse != null && matchingResponse.msgType == expectedResponse)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(srqDataPktLogged, matchingResponse, "TPT transmitted " + expectedResponse + " for " + SpecificRequestField + " data packet");
                                // Only the first answered request drives the data-packet checks.
                                // The helper returns true on every path, so Pktfound_cpt records
                                // whether a match was found.
                                Pktfound_cpt = ValidationForSRQResponse_NegTC832(QiPktData, itest64Datachk, loggedpktsInSet, shutDown, SRQ_FskList, i, ReqPktsCntToLog);
                                break;
                            }
                        }
                        // If no request in the window got the expected response, the first
                        // sub-result becomes eLogError and is mapped to the first request, while b
                        // stays true.
                        if (!Pktfound_cpt && SRQ_FskList.Count > 0)
                        {
                            srqDataPktLogged.UpdateTestResult(TestResult.eLogError);
                            ObjComm.objhelper.UpdateTestResultswithMapping(srqDataPktLogged, SRQ_FskList.First().GlobalPktIndex, SRQ_FskList.First().dStartTime,
                                SRQ_FskList.First().dStopTime, "TPT failed to transmit " + expectedResponse + " response for " + SpecificRequestField + " data packet");
                        }
                    }
                    else
                    {
                        // Without a shutdown, no response or data checks run. The error is written
                        // on the data-count result, which is attached because b is already true.
                        itest64Datachk.UpdateTestResult(TestResult.eLogError);
                        itest64Datachk.UpdateTestDesc("TPT failed to log shutdown, verify the setup and rerun");
                    }
                }
                else
                {
                    // When no matching request exists, a negotiation phase holding at least one
                    // message passes the first check, mapped from that phase's first to its last
                    // message. A missing phase or an empty list gives eLogError instead.
                    var QIPhaseControl = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Negotiation_phase);
                    if (QIPhaseControl?.qIMsgs?.Count > 0)
                    {
                        srqDataPktLogged.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(srqDataPktLogged, QIPhaseControl.qIMsgs.First().GlobalPktIndex, QIPhaseControl.qIMsgs.First().dStartTime, QIPhaseControl.qIMsgs.Last().dStopTime, "The TPT has not received an " + SpecificRequestField + " data packet");

                    }
                    else
                    {
                        srqDataPktLogged.UpdateTestResult(TestResult.eLogError);
                        srqDataPktLogged.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged as warnings, and whatever b held at that point is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Warn, AppFrameWork.StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return b;
        }

        /// <summary>
        /// Looks at data-category messages that lie strictly after the chosen request and strictly
        /// before the shutdown. Returns true on every path, including after a logged exception.
        /// </summary>
        private bool ValidationForSRQResponse_NegTC832(QIvalidationhelper QiPktData, QITestResult itest64Datachk, QITestResult loggedpktsInSet,
            iMsg shutDown, List<QIMsg> SRQ_FskList, int i, int ReqPktsCntToLog)
        {
            bool b = true;
            try
            {
                var responsePkts = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.data && x.dStartTime > SRQ_FskList[i].dStopTime && x.dStopTime < shutDown.dStartTime);
                itest64Datachk.UpdateTestDesc(string.Format("TPT logged {0} data packets", responsePkts.Count));
                // If no data packets are found, the count check is eLogError and the set result is
                // left untouched.
                if (responsePkts.Count > 0)
                {
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest64Datachk, responsePkts.First().GlobalPktIndex, responsePkts.First().dStartTime, responsePkts.Last().dStopTime, "");
                    // With 70 packets the count check passes and only the first 64 are
                    // set-checked. With 40 packets the count check is eLogError, but all 40 are
                    // still set-checked.
                    if (!(responsePkts.Count < ReqPktsCntToLog))
                    {
                        itest64Datachk.UpdateTestResult(TestResult.PASS);

                        responsePkts = responsePkts.Take(ReqPktsCntToLog).ToList();
                        ValidateReceivedDataPkts(loggedpktsInSet, ReqPktsCntToLog, responsePkts);
                    }
                    else
                    {
                        itest64Datachk.UpdateTestResult(TestResult.eLogError);
                        ValidateReceivedDataPkts(loggedpktsInSet, ReqPktsCntToLog, responsePkts);
                    }
                }
                else
                    itest64Datachk.UpdateTestResult(TestResult.eLogError);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Warn, AppFrameWork.StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return b;
        }

        /// <summary>
        /// Callers pass only non-empty lists, so First and Last always have elements. Each packet
        /// outside the allowed set marks FAIL and adds its own mapping entry, so several entries
        /// can build up. PASS is set only when none failed, and it is mapped over the whole list.
        /// </summary>
        private void ValidateReceivedDataPkts(QITestResult loggedpktsInSet, int ReqPktsCntToLog, List<QIMsg> _64DataPkts)
        {
            try
            {
                // The allowed set is these four types, whatever GetNullPkt returns, and every type
                // in CommonHelper.allPropMsgTypes.
                List<MsgType> tPPts = new List<MsgType> { MsgType.Control_Error, MsgType.CHS_8070, MsgType.End_Power_Transfer, MsgType._8_bit_Received_Power, ObjComm.objhelper.GetNullPkt() };
                tPPts.AddRange(CommonHelper.allPropMsgTypes);
                var ItestResult = true;
                for (int i = 0; i < _64DataPkts.Count; i++)
                {
                    if (!tPPts.Contains(_64DataPkts[i].msgType))
                    {
                        ItestResult = false;
                        loggedpktsInSet.UpdateTestResult(TestResult.FAIL);
                        ObjComm.objhelper.UpdateTestResultswithMapping(loggedpktsInSet, _64DataPkts[i], "TPT logged " + _64DataPkts[i].msgType.GetEnumDescription(true) + " at " + StaticHelpers.FormatTime(_64DataPkts[i].dStartTime, Units.mSec));
                    }
                }
                if (ItestResult)
                {
                    loggedpktsInSet.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(loggedpktsInSet, (_64DataPkts.First().GlobalPktIndex), (_64DataPkts.First().dStartTime), (_64DataPkts.Last().dStopTime), "All logged data packets are in the set " + "{CE, CHS, EPT, PROP, RP8}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Warn, AppFrameWork.StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Maps T001–T016 to three things: the field name used in messages, the response type that
        /// counts as an answer, and the ReqField value to match. fsk and pch each have three
        /// variants, including NAK. The other fields have only ACK and ND.
        /// </summary>
        private (string, MsgType, int) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string SpecificRequestField = string.Empty;
            MsgType expectedResponse = default;
            int SRQFSKValue = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.PRX_NEG_BPX_007_T001:
                    SpecificRequestField = "SRQ/fsk";
                    expectedResponse = MsgType.ACK;
                    SRQFSKValue = 3;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T002:
                    SpecificRequestField = "SRQ/fsk";
                    expectedResponse = MsgType.NAK;
                    SRQFSKValue = 3;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T003:
                    SpecificRequestField = "SRQ/fsk";
                    expectedResponse = MsgType.ND;
                    SRQFSKValue = 3;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T004:
                    SpecificRequestField = "SRQ/gp";
                    expectedResponse = MsgType.ACK;
                    SRQFSKValue = 1;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T005:
                    SpecificRequestField = "SRQ/gp";
                    expectedResponse = MsgType.ND;
                    SRQFSKValue = 1;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T006:
                    SpecificRequestField = "SRQ/rpr";
                    expectedResponse = MsgType.ACK;
                    SRQFSKValue = 2;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T007:
                    SpecificRequestField = "SRQ/rpr";
                    expectedResponse = MsgType.ND;
                    SRQFSKValue = 2;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T008:
                    SpecificRequestField = "SRQ/rp";
                    expectedResponse = MsgType.ACK;
                    SRQFSKValue = 4;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T009:
                    SpecificRequestField = "SRQ/rp";
                    expectedResponse = MsgType.ND;
                    SRQFSKValue = 4;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T010:
                    SpecificRequestField = "SRQ/rep";
                    expectedResponse = MsgType.ACK;
                    SRQFSKValue = 5;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T011:
                    SpecificRequestField = "SRQ/rep";
                    expectedResponse = MsgType.ND;
                    SRQFSKValue = 5;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T012:
                    SpecificRequestField = "SRQ/rcs";
                    expectedResponse = MsgType.ACK;
                    SRQFSKValue = 6;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T013:
                    SpecificRequestField = "SRQ/rcs";
                    expectedResponse = MsgType.ND;
                    SRQFSKValue = 6;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T014:
                    SpecificRequestField = "SRQ/pch";
                    expectedResponse = MsgType.NAK;
                    SRQFSKValue = 7;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T015:
                    SpecificRequestField = "SRQ/pch";
                    expectedResponse = MsgType.ND;
                    SRQFSKValue = 7;
                    break;
                case ComplianceTestEnum.PRX_NEG_BPX_007_T016:
                    SpecificRequestField = "SRQ/pch";
                    expectedResponse = MsgType.ACK;
                    SRQFSKValue = 7;
                    break;
            }
            return (SpecificRequestField, expectedResponse, SRQFSKValue);
        }

        /// <summary>
        /// Builds a StatusMessage with no elements, which waitforvalidMsgs receives during capture.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgList = new List<StatusMessageElement>();

            return new StatusMessage(StatusMsgList, 1);
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns true without any checks. This test's subtest logic lives in the
        /// ValidateTest(QITestResult, QIvalidationhelper) overload.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            return;
        }
    }
}
