/*
 * Runs one of several variants of a negotiation-phase compliance test. Each variant checks that a
 * specific-request packet of a given request type is logged and answered with the expected
 * response, and that the data packets between that request and shutdown number at least 64 and
 * belong to an allowed set. GetRespectiveRequestField picks the variant from
 * testCase.TestCaseEnum. ExecuteTestcase captures messages into qIvalidationhelpers, and
 * ValidateTest then passes the first capture through NegTC_8_3_2,
 * ValidationForSRQResponse_NegTC832 and ValidateReceivedDataPkts, which together fill up to three
 * sub-results.
 */
using AppFrameWork;
using DorvoNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    internal class TD_8_3_2_TEST_PRX_CPX_NEG_S07_BPX : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_2_TEST_PRX_CPX_NEG_S07_BPX()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            
            qIvalidationhelpers = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            // Also sets MPP_Helper.isMultipleCondition, a shared flag that stays set for any code
            // that reads it after this object is built.
            MPP_Helper.isMultipleCondition = true;
        }

        public bool ExecuteTestcase()
        {
            bool output = false;
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test 2 of the negotiation section is started with the subtest id held in
                // MPP_Helper instead of a fixed number.
                ObjComm.startTestCase_V201(SectionID_V201.NGO, 2, MPP_Helper.subTestId, CoilType.TX5);
                // The wait scales with the number of selected subtests; with noOfTestCaseSel equal
                // to 3, the timeout is three times _5_MinutesDelay.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_Level_Val, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return output;
        }
        #region VALIDATION
        public bool ValidateTest()
        {
            bool output = false;            
                // Only the first captured helper is validated, and the overload's return value
                // becomes this method's result.
                if (qIvalidationhelpers.Count > 0)
                {
                    output = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Marginal);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            

            return output;
        }
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool output = false;
            QITestResult srqDataPktLogged = new QITestResult("TD_8_3_2 : Verify SRQ/fsk is logged", 1);
            QITestResult itest64Datachk = new QITestResult("TD_8_3_2 : Verify TPT logged 64 data packets", 2);
            QITestResult loggedpktsInSet = new QITestResult("TD_8_3_2 : Verify logged data packets are in set {CE, CHS, EPT, PROP, RP8}", 3);
            try
            {
                // For an enum value with no matching case, the label is empty, the response is
                // MsgType.NONE and the request value is -1.
                var selResponseFieldDetails = GetRespectiveRequestField(testCase.TestCaseEnum);
                int SRQFSKValue = selResponseFieldDetails.Item3;
                MsgType expectedResponse = selResponseFieldDetails.Item2;
                string SpecificRequestField = selResponseFieldDetails.Item1;
                // The SRQ sub-result is rebuilt so that its name carries the variant's label, such
                // as "SRQ/rpr" for Ngo_832_5.
                srqDataPktLogged = new QITestResult("TD_8_3_2 : Verify "+ SpecificRequestField + " is logged", 1);
                output = NegTC_8_3_2(QiPktData, srqDataPktLogged, itest64Datachk, loggedpktsInSet
                    ,SRQFSKValue, expectedResponse, SpecificRequestField);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, ex.GetCurrentClassMethodName());
            }
            finally
            {
                // The finally block also runs after an exception, so the SRQ sub-result is always
                // attached. The 64-packet and packet-set sub-results are added only when
                // NegTC_8_3_2 returned true.
                if (!output)
                    testobj.AddTest(srqDataPktLogged);
                else
                {
                    testobj.AddTest(srqDataPktLogged);
                    testobj.AddTest(itest64Datachk);
                    testobj.AddTest(loggedpktsInSet);
                }
            }
            return output;

        }
        /// <summary>
        /// Returns true as soon as an SRQ_FSK message with the matching decoded REQUEST_TYPE
        /// exists, even if later checks end Marginal. It then needs a Shutdown after that SRQ.
        /// Every same-type SRQ up to the shutdown is tried in order, and the first whose response
        /// has the expected type triggers the data-packet checks and ends the loop.
        /// </summary>
        public bool NegTC_8_3_2(QIvalidationhelper QiPktData, QITestResult srqDataPktLogged, QITestResult itest64Datachk, QITestResult loggedpktsInSet
            , int SRQFSKValue, MsgType expectedResponse, string SpecificRequestField)
        {
            bool outcome = false;
            try
            {
                List<QIMsg> SRQ_FskList = new List<QIMsg>();
                // The number of data packets that must follow the answered SRQ; at least this many
                // pass the count check, and only the first 64 are graded against the set.
                int ReqPktsCntToLog = 64;
                QIMsg srq_fsk = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.SRQ_FSK && x.iMsgElements.GetMsgElement(MsgDecodedEnum.REQUEST_TYPE).DecodedVal == SRQFSKValue);
                if (srq_fsk != null)
                {
                    outcome = true;
                    srqDataPktLogged.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(srqDataPktLogged, srq_fsk, "TPT logged " + SpecificRequestField + " at " + srq_fsk.dStartTime.FormatTime(Units.SECONDS));
                    bool responseCombiLogged = false;
                    // Shutdown is searched in allmgs rather than qIMsgs and must start strictly
                    // after the SRQ stops; it bounds both the SRQ list and the data-packet window.
                    iMsg shutDown = QiPktData.allmgs.Find(x => x.msgType == MsgType.Shutdown && x.dStartTime > srq_fsk.dStopTime);
                    if (shutDown != null)
                    {
                        // The first matching SRQ always meets these bounds, because the shutdown
                        // starts after it stops, so the list holds at least that entry.
                        SRQ_FskList = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.SRQ_FSK && x.iMsgElements.GetMsgElement(MsgDecodedEnum.REQUEST_TYPE).DecodedVal == SRQFSKValue && x.dStartTime >= srq_fsk.dStartTime && x.dStopTime <= shutDown.dStartTime);
                        for (int i = 0; i < SRQ_FskList.Count; i++)
                        {
                            // Gets the response tied to this SRQ through its feedback value; a
                            // null response or one of another type moves on to the next SRQ.
                            var RESP_DIE_05 = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, SRQ_FskList[i], MsgDecodedEnum.FEEDBACK_VALUE);
                            if (RESP_DIE_05 != null && RESP_DIE_05.msgType == expectedResponse)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(srqDataPktLogged, RESP_DIE_05, string.Format("TPT transmitted {0} for {1} data packet", expectedResponse, SpecificRequestField));
                                responseCombiLogged = ValidationForSRQResponse_NegTC832(QiPktData, itest64Datachk, loggedpktsInSet, shutDown, SRQ_FskList, i, ReqPktsCntToLog);
                                break;
                            }
                        }
                        // When no SRQ in the window got the expected response, the SRQ check is
                        // lowered from PASS to Marginal and mapped to the first SRQ in the list.
                        if (!responseCombiLogged && SRQ_FskList.Count > 0)
                        {
                            srqDataPktLogged.UpdateTestResult(TestResult.Marginal);
                            ObjComm.objhelper.UpdateTestResultswithMapping(srqDataPktLogged, SRQ_FskList.First().GlobalPktIndex, SRQ_FskList.First().dStartTime, SRQ_FskList.First().dStopTime
                                       , string.Format("{0} {1} response for {2} data packet", "TPT failed to transmit", expectedResponse, SpecificRequestField));
                        }

                    }
                    else
                    {
                        // Without a shutdown, only the 64-packet check is marked Marginal. outcome
                        // is already true, so the caller still adds all three sub-results, and the
                        // packet-set result keeps its initial state.
                        itest64Datachk.UpdateTestResult(TestResult.Marginal);
                        itest64Datachk.UpdateTestDesc("TPT failed to log shutdown, verify the setup and rerun", -1);
                    }
                }
                else
                {
                    // With no matching SRQ, the SRQ check is graded from the power transfer phase:
                    // PASS, spanning its first to last message, when that phase holds messages,
                    // and Marginal otherwise. outcome stays false, so only this sub-result is
                    // added.
                    QIPhaseControl _ppt = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                    if (_ppt != null && (_ppt.qIMsgs?.Count > 0))
                    {
                        srqDataPktLogged.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(srqDataPktLogged, _ppt.qIMsgs.First().GlobalPktIndex, _ppt.qIMsgs.First().dStartTime, _ppt.qIMsgs.Last().dStopTime, "TPT failed to log " + SpecificRequestField+" data packet");
                    }
                    else
                    {
                        srqDataPktLogged.UpdateTestResult(TestResult.Marginal);
                        srqDataPktLogged.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun", -1);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, ex.GetCurrentClassMethodName());
            }
            return outcome;
        }

        /// <summary>
        /// Collects the data packets that start after SRQ number i stops and stop before the
        /// shutdown starts, with both bounds strict. The returned flag starts true and is not
        /// changed, so once this runs the caller counts the response as logged and keeps the SRQ
        /// check at PASS.
        /// </summary>
        private bool ValidationForSRQResponse_NegTC832(QIvalidationhelper QiPktData, QITestResult itest64Datachk, QITestResult loggedpktsInSet, iMsg shutDown, List<QIMsg> SRQ_FskList, int i, int ReqPktsCntToLog)
        {
            bool outcome = true;
            List<QIMsg> _64DataPkts;
            try
            {
                _64DataPkts = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DATA_PKT && x.dStartTime > SRQ_FskList[i].dStopTime && x.dStopTime < shutDown.dStartTime);
                itest64Datachk.UpdateTestDesc(string.Format("TPT logged {0} data packets", _64DataPkts.Count), -1);
                if (_64DataPkts.Count > 0)
                {
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest64Datachk, _64DataPkts.First().GlobalPktIndex, _64DataPkts.First().dStartTime, _64DataPkts.Last().dStopTime, "");
                    // For example, 80 packets in the window give PASS and only the first 64 are
                    // checked against the set. 30 packets give Marginal, but all 30 are still
                    // checked. With no packets, the count check is Marginal and the set check is
                    // skipped.
                    if (_64DataPkts.Count >= ReqPktsCntToLog)
                    {
                        itest64Datachk.UpdateTestResult(TestResult.PASS);
                        _64DataPkts = _64DataPkts.Take(ReqPktsCntToLog).ToList();
                        ValidateReceivedDataPkts(loggedpktsInSet, ReqPktsCntToLog, _64DataPkts);
                    }
                    else
                    {
                        itest64Datachk.UpdateTestResult(TestResult.Marginal);
                        ValidateReceivedDataPkts(loggedpktsInSet, ReqPktsCntToLog, _64DataPkts);
                    }
                }
                else
                {
                    itest64Datachk.UpdateTestResult(TestResult.Marginal);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, ex.GetCurrentClassMethodName());
            }
            return outcome;
        }
        private void ValidateReceivedDataPkts(QITestResult loggedpktsInSet, int ReqPktsCntToLog, List<QIMsg> _64DataPkts)
        {
            try
            {
                // The allowed set is PROP, Control Error, End Power Transfer, Charge Status, the
                // null-packet type from objhelper, and every type in CommonHelper.allPropMsgTypes.
                List<MsgType> subSetMsgTypes = new List<MsgType> {MsgType.PROP ,
                    MsgType.Control_Error,MsgType.End_Power_Transfer,MsgType.Charge_Status,ObjComm.objhelper.GetNullPkt()};
                subSetMsgTypes.AddRange(CommonHelper.allPropMsgTypes);
                bool isdatapktInSet = true;
                // Every packet outside the set is recorded with its type and time, so one run can
                // list several offenders, and any one of them makes the result FAIL.
                for (int j = 0; j < _64DataPkts.Count; j++)
                {
                    if (!subSetMsgTypes.Contains(_64DataPkts[j].msgType))
                    {
                        isdatapktInSet = false;
                        loggedpktsInSet.UpdateTestResult(TestResult.FAIL);
                        ObjComm.objhelper.UpdateTestResultswithMapping(loggedpktsInSet, _64DataPkts[j], "TPT logged " + _64DataPkts[j].msgType.GetEnumDescription() + " at " + _64DataPkts[j].dStartTime.FormatTime(Units.SECONDS));
                    }
                }
                // PASS is set only when no packet fell outside the set, mapped from the first
                // checked packet to the last.
                if (isdatapktInSet)
                {
                    loggedpktsInSet.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(loggedpktsInSet, _64DataPkts.First().GlobalPktIndex, _64DataPkts.First().dStartTime, _64DataPkts.Last().dStopTime
                        , "All logged data packets are in the set {CE, CHS, EPT, PROP, RP8}");
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, ex.GetCurrentClassMethodName()); }

        }
        /// <summary>
        /// specificrequest,messagetype,SRQFskValue
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns></returns>
        private (string, MsgType, int) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string SpecificRequestField = string.Empty;
            MsgType ExpectedResponse = MsgType.NONE;
            int SRQFSKValue = -1;
            // The variants share request values by label (fsk 3, gp 1, rpr 2, rp 4, rep 5, rcs 6,
            // pch 7) and differ in which response type counts as correct. For example, Ngo_832
            // expects DIE_SRQ_05, while Ngo_832_1 expects DIE_05_CloseTollerance.
            switch (testEnum)
            {
                case ComplianceTestEnum.Ngo_832:
                    SpecificRequestField = "SRQ/fsk";
                    ExpectedResponse = MsgType.DIE_SRQ_05;
                    SRQFSKValue = 3; break;
                case ComplianceTestEnum.Ngo_832_1:
                    SpecificRequestField = "SRQ/fsk";
                    ExpectedResponse = MsgType.DIE_05_CloseTollerance;
                    SRQFSKValue = 3; break;
                case ComplianceTestEnum.Ngo_832_2:
                    SpecificRequestField = "SRQ/fsk";
                    ExpectedResponse = MsgType.DIE_05;
                    SRQFSKValue = 3; break;
                case ComplianceTestEnum.Ngo_832_3:
                    SpecificRequestField = "SRQ/gp";
                    ExpectedResponse = MsgType.DIE_SRQ_05;
                    SRQFSKValue = 1; break;
                case ComplianceTestEnum.Ngo_832_4:
                    SpecificRequestField = "SRQ/gp";
                    ExpectedResponse = MsgType.DIE_05;
                    SRQFSKValue = 1; break;
                case ComplianceTestEnum.Ngo_832_5:
                    SpecificRequestField = "SRQ/rpr";
                    ExpectedResponse = MsgType.DIE_SRQ_05;
                    SRQFSKValue = 2; break;
                case ComplianceTestEnum.Ngo_832_6:
                    SpecificRequestField = "SRQ/rpr";
                    ExpectedResponse = MsgType.DIE_05;
                    SRQFSKValue = 2; break;
                case ComplianceTestEnum.Ngo_832_7:
                    SpecificRequestField = "SRQ/rp";
                    ExpectedResponse = MsgType.DIE_SRQ_05;
                    SRQFSKValue = 4; break;
                case ComplianceTestEnum.Ngo_832_8:
                    SpecificRequestField = "SRQ/rp";
                    ExpectedResponse = MsgType.DIE_05;
                    SRQFSKValue = 4; break;
                case ComplianceTestEnum.Ngo_832_9:
                    SpecificRequestField = "SRQ/rep";
                    ExpectedResponse = MsgType.DIE_SRQ_05;
                    SRQFSKValue = 5; break;
                case ComplianceTestEnum.Ngo_832_10:
                    SpecificRequestField = "SRQ/rep";
                    ExpectedResponse = MsgType.DIE_05;
                    SRQFSKValue = 5; break;
                case ComplianceTestEnum.Ngo_832_11:
                    SpecificRequestField = "SRQ/rcs";
                    ExpectedResponse = MsgType.DIE_SRQ_05;
                    SRQFSKValue = 6; break;
                case ComplianceTestEnum.Ngo_832_12:
                    SpecificRequestField = "SRQ/rcs";
                    ExpectedResponse = MsgType.DIE_05;
                    SRQFSKValue = 6; break;
                case ComplianceTestEnum.Ngo_832_13:
                    SpecificRequestField = "SRQ/pch";
                    ExpectedResponse = MsgType.DIE_05_CloseTollerance;
                    SRQFSKValue = 7; break;
                case ComplianceTestEnum.Ngo_832_14:
                    SpecificRequestField = "SRQ/pch";
                    ExpectedResponse = MsgType.DIE_05;
                    SRQFSKValue = 7; break;
                case ComplianceTestEnum.Ngo_832_15:
                    SpecificRequestField = "SRQ/pch";
                    ExpectedResponse = MsgType.DIE_SRQ_05;
                    SRQFSKValue = 7; break;

                // Unlisted enum values keep the initial values set above.
                default: break;
            }
            return (SpecificRequestField, ExpectedResponse, SRQFSKValue);
        }
        #endregion
        #region  Timing Status Msges
        /// <summary>
        /// Supplies waitforvalidMsgs with a status message that has no elements and the value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsElements = new List<StatusMessageElement>();
            return new StatusMessage(stsElements, 1);
        }
        #endregion
    }
}
