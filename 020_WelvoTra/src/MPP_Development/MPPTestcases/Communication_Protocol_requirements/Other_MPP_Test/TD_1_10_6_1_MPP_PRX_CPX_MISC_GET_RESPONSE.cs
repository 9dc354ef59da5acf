/*
 * Checks, from captured traffic, that a power receiver answers each GET request from the
 * transmitter, and runs only when the SDF inputs report Other MPP support. ExecuteTestcase
 * captures messages during the READ_CONTROL_ERROR_PKTS phase into a QIvalidationhelper, and
 * ValidateTest passes the first stored helper to ValidateSubtest. ValidateSubtest re-reads the SDF
 * inputs and checks the 128kHz and 360kHz assertions. ValidateTestExecution then cuts the capture
 * into one window per selected control-error assertion and, in each window, finds the PTx GET
 * (directly or after a DSR_POLL) and the PRx reply. Per-sequence results gather in itest1, which
 * is merged into the test result in ValidateSubtest's finally block.
 */
using AppFrameWork;
using DorvoNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Other_MPP_Test
{
    public class TD_1_10_6_1_MPP_PRX_CPX_MISC_GET_RESPONSE : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private List<byte> SDFInputs = null;
        /// <summary>
        /// Readonly, so it is set only in the constructor; when false, ExecuteTestcase and
        /// ValidateTest both do nothing.
        /// </summary>
        private readonly bool IsOtherMPPSupport = false;
        /// <summary>
        /// Aggregate result that every per-sequence result is added to; merged into the caller's
        /// result at the end of ValidateSubtest.
        /// </summary>
        private QITestResult itest1 = new QITestResult("Verify PRx responds with requested packet", 1);
        /// <summary>
        /// Flag per GET parameter number, filled by AddSDFInputsToDict and rebuilt on each
        /// ValidateSubtest call; Verify_prx_response looks it up with the same keys as
        /// PrxParamInfo.
        /// </summary>
        private Dictionary<int, bool> PrxGetReqParamInfo = new Dictionary<int, bool>();
        /// <summary>
        /// Number of sequences to check, taken from the first SDF input byte.
        /// </summary>
        private int TotalSelectedCnt = 0;
        /// <summary>
        /// Maps a GET parameter number to the message type the PRx is expected to send back.
        /// </summary>
        private readonly Dictionary<int, MsgType> PrxParamInfo = new Dictionary<int, MsgType>() { { 1, MsgType.POWER_CTRL }, { 2, MsgType.COMMS_CTRL }, { 3, MsgType.FCP_RGL }, { 4, MsgType.SRR } };
        /// <summary>
        /// Working copy of the selected parameters; an entry is removed once its PTx status record
        /// is seen, so leftovers mark parameters never requested.
        /// </summary>
        private List<int> SupportedParamValue = new List<int>() { };
        /// <summary>
        /// Unmodified parameter list, indexed by sequence number to label and drive each sequence.
        /// </summary>
        private List<int> TempSupportedParamValue = new List<int>() { };

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Builds SDFInputs and fills PrxGetReqParamInfo, then derives IsOtherMPPSupport from those
        /// inputs.
        /// </summary>
        public TD_1_10_6_1_MPP_PRX_CPX_MISC_GET_RESPONSE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // This is a static setting on MPP_Helper, so it affects any code that reads it after
            // this object is built.
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
            SDFInputs = ObjComm.obj_MPPhelper.AddSDFInputsToDict(PrxGetReqParamInfo);
            IsOtherMPPSupport = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.Other_MPP, SDFInputs);
        }
        #region HighLevel APIs to override

        public bool ExecuteTestcase()
        {
            bool ret = false;
            if (IsOtherMPPSupport)
            {
                ObjComm.objTester.ObjTesterAPI.SetOtherMPPSDFInut(SDFInputs);
                ObjComm.Start_Service(testCase.TestId, null, IsTempSensorEnable: false, 223);
                // The wait grows with the number of selected test cases: with three selected it is
                // three times the per-test constant.
                int Wait_Time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel, cloakType = (int)CoilType.Other_MPP;
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.READ_CONTROL_ERROR_PKTS, notApplicableState: true);
                ObjComm.waitforvalidMsgs(10, Wait_Time, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SectionPositive, (CoilType)cloakType));
                ObjComm.Stop_Service(testCase.TestId, null, IOPDeatchHandle: false);
            }

            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            if (IsOtherMPPSupport)
            {
                // An empty list means nothing was captured, so the result becomes ToBeRetested
                // instead of a pass or fail.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.ToBeRetested);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return ret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            try
            {
                // Reset both collections so this call reads fresh SDF values instead of keeping
                // entries from the constructor or an earlier run.
                PrxGetReqParamInfo = new Dictionary<int, bool>();
                TempSupportedParamValue = new List<int> { };
                List<byte> Sdfinput = ObjComm.obj_MPPhelper.AddSDFInputsToDict(PrxGetReqParamInfo, TempSupportedParamValue);
                // Validation proceeds only with four parameter flags and exactly two SDF bytes;
                // otherwise itest1 is still merged unchanged by the finally block.
                if (PrxGetReqParamInfo.Count == 4 && Sdfinput.Count == 2)
                {
                    // A copy, so removals in Verify_prx_response leave TempSupportedParamValue
                    // intact for indexing by sequence.
                    SupportedParamValue = new List<int>(TempSupportedParamValue);
                    TotalSelectedCnt = Sdfinput[0];
                    var _128kAssertionMsgInfo = QiPktData.tcParams._128kHzAssertion; var _360kAssertionMsgInfo = QiPktData.tcParams._360kHzAssertion;
                    // StInd starts at zero and is advanced by reference by each assertion check,
                    // so the 360kHz search begins where the 128kHz one ended.
                    int StInd = 0, SpInd = QiPktData.tcParams.TestStopInd; bool isReqPass = false;
                    isReqPass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kAssertionMsgInfo, ref StInd, "128kHz", true);
                    if (!isReqPass) return ret;

                    isReqPass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kAssertionMsgInfo, ref StInd, "360kHz", true);
                    if (!isReqPass) return ret;
                    ValidateTestExecution(QiPktData, StInd, SpInd);



                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DatagramsPerRowFile, $@"{testCase.TestId} --> ValidateSubTest(){ex}");
            }
            finally
            {
                // Runs on the early returns and after exceptions too, so itest1 always reaches the
                // caller's result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1 });
            }
            return ret;
        }

        /// <summary>
        /// Fallback used when no PTx GET packet is found in a window. It passes only when
        /// ValiadateATNWithDSRPOLL returns an index past StInd: with StInd 40, a return of 55 gives
        /// (true, 55), while 40 or less gives (false, 40). A null QiPktData gives (false, StInd)
        /// without touching testobj.
        /// </summary>
        private (bool isReqPass, int StInd) Verify_Step_2_3(QIvalidationhelper QiPktData, QITestResult testobj, int StInd, int Spind)
        {
            bool isReqPass = false;
            try
            {
                if (QiPktData != null)
                {
                    QIMsg DSR = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.DSR_POLL, StInd, Spind, true, MsgCategory.PRU_RESULTS_DATA);
                    if (DSR != null)
                    {
                        int start_ind = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, testobj, StInd, Spind, new List<MsgType> { MsgType.DSR_POLL }, false, MsgCategory.PRU_RESULTS_DATA);
                        if (start_ind > StInd)
                        {
                            StInd = start_ind;
                            isReqPass = true;
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.ToBeRetested);
                        testobj.UpdateTestDesc($@"[{TestDescriptionStatus.INC}]: Extended control error packet was not found, verify the setup and rerun");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return (isReqPass, StInd);
        }

        private void ValidateTestExecution(QIvalidationhelper QiPktData, int StInd, int SpInd)
        {
            try
            {
                // The strict bounds leave out messages at StInd and SpInd themselves.
                List<AssersionMsg> sqMsg = QiPktData.FWassersionMsgs.FindAll(x =>
                    x.iMsgInd > StInd && x.iMsgInd < SpInd && (int)x.msgType == (int)MsgType.Control_Error && x.msgCategory == MsgCategory.QI16_STSELECT);
                // With TotalSelectedCnt 3, five matches are cut to the first three; two matches
                // give the INC result below.
                if (sqMsg.Count >= TotalSelectedCnt)
                {
                    sqMsg = sqMsg.Take(TotalSelectedCnt).ToList();
                    for (int i = 0; i < sqMsg.Count; i++)
                    {
                        // TempSupportedParamValue needs at least TotalSelectedCnt entries;
                        // otherwise this indexing throws, the catch logs it, and only earlier
                        // sequences keep their results.
                        QITestResult itest_per_sequence = new QITestResult($@"SEQUENCE-{i + 1}, Param-{TempSupportedParamValue[i]}", 0);
                        iMsg assertionMsg = ObjComm.obj_MPPhelper.HandleAssertionStartIndex(QiPktData.allmgs, MsgType.Control_Error, StInd, SpInd);
                        if (assertionMsg != null)
                        {
                            StInd = assertionMsg.iMsgInd;
                            // Each window ends at the next selected assertion, and the last one at
                            // TestStopInd: for assertions at 100, 180 and 260 the windows end at
                            // 180, 260 and TestStopInd.
                            SpInd = i == (sqMsg.Count - 1) ? QiPktData.tcParams.TestStopInd : sqMsg[i + 1].iMsgInd;
                            // The PTx GET is searched for only after the assertion found for this
                            // sequence.
                            QIMsg GET_req = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MISC, (MsgDecodedEnum)MPPMisc.GET, out QIMsgElement msEl, StInd, SpInd, false, MsgCategory.PTU_TX_PACKET);
                            if (GET_req != null)
                            {
                                StInd = GET_req.iMsgInd;
                                Verify_prx_response(QiPktData, itest_per_sequence, TempSupportedParamValue[i], StInd, SpInd);
                            }
                            else
                            {
                                // Without a GET packet, the DSR_POLL path supplies the new start
                                // index, and the PRx reply is checked only if that path passed.
                                var (isReqPass, Ind) = Verify_Step_2_3(QiPktData, itest_per_sequence, StInd, SpInd);
                                StInd = Ind;
                                if (isReqPass)
                                {
                                    Verify_prx_response(QiPktData, itest_per_sequence, TempSupportedParamValue[i], StInd, SpInd);
                                }

                            }
                            // Added whatever the sequence's outcome, including ToBeRetested.
                            itest1.AddTest(itest_per_sequence, updateTestRes: true);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.ToBeRetested);
                            itest1.UpdateTestDesc("[INC]PTx: Get Request assertion was not found");
                            // Stops the remaining sequences, but the check for unrequested
                            // parameters below still runs.
                            break;
                        }
                    }
                    // For selected parameters {1, 3} where only parameter 1's status record was
                    // seen, 3 remains here and the whole test becomes ToBeRetested.
                    if (SupportedParamValue.Count > 0)
                    {
                        var pendingPktCnt = string.Join(", ", SupportedParamValue.Select(
                            num => StaticHelpers.GetOrdinal(num).ToString()));
                        itest1.UpdateTestResult(TestResult.ToBeRetested);
                        itest1.UpdateTestDesc("PTx: Did not request for " + pendingPktCnt + " sequence");
                    }

                }
                else
                {
                    itest1.UpdateTestResult(TestResult.ToBeRetested);
                    itest1.UpdateTestDesc($@"[{TestDescriptionStatus.INC}]: Required number of initiates for Get request was not found");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Returns the message index so callers can start later searches after it; a null message
        /// leaves Stind unchanged and records nothing.
        /// </summary>
        private int Map_update_itest(QIMsg msg, QITestResult testobj, int Stind)
        {
            int Ret_val = Stind;
            try
            {
                if (msg != null)
                {
                    Ret_val = msg.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg, "");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return Ret_val;
        }

        /// <summary>
        /// Within the window, finds the PTx status record for get_parameter, moves the start past
        /// it, and then looks for the PRx reply. The reply expected depends on the parameter's flag
        /// in PrxGetReqParamInfo.
        /// </summary>
        private void Verify_prx_response(QIvalidationhelper QiPktData, QITestResult testobj, int get_parameter, int Stind, int Spind)
        {
            try
            {
                // Matches a PTx_Error_status record decoded as PKT_TYPE_NOT_SUPPORTED whose value
                // equals get_parameter.
                QIMsg GET_Res = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PTx_Error_status, (MsgDecodedEnum)AppFrameWork.PTxError.PKT_TYPE_NOT_SUPPORTED, (double)get_parameter, out QIMsgElement msEl, Stind, Spind, false, MsgCategory.PU_STATUS_DATA);
                if (GET_Res != null)//if prx did not supports requested param
                {
                    Stind = Map_update_itest(GET_Res, testobj, Stind);
                    // Removing the parameter marks it as requested for the leftover check in
                    // ValidateTestExecution.
                    if (SupportedParamValue.Contains(get_parameter)) SupportedParamValue.Remove(get_parameter);
                    int paramIndx = (int)get_parameter;
                    testobj.UpdateTestDesc($@"PTx: GET[parameter = {paramIndx}], {GET_Res.dStartTime}s");
                    QIMsg Prx_Res = null;
                    // Both dictionaries are indexed by the parameter number; a key missing from
                    // either throws KeyNotFoundException, which the catch only logs, so testobj
                    // keeps just the description set so far.
                    if (PrxGetReqParamInfo[paramIndx])
                    {
                        if (PrxParamInfo[paramIndx] == MsgType.COMMS_CTRL)
                        {
                            // A COMMS_CTRL reply must also carry decoded value 2; the other types
                            // are matched on message type alone.
                            Prx_Res = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, PrxParamInfo[paramIndx], MsgDecodedEnum.COMMS_CTRL, 2, out msEl, Stind, Spind, false, MsgCategory.PRU_RESULTS_DATA);
                        }
                        else { Prx_Res = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, PrxParamInfo[paramIndx], Stind, Spind, false, MsgCategory.PRU_RESULTS_DATA); }
                        if (Prx_Res != null)
                        {
                            testobj.UpdateTestResult(TestResult.Positive);
                            testobj.UpdateTestDesc($@"PRx: Response {Prx_Res.dStartTime}s");
                            Stind = Map_update_itest(Prx_Res, testobj, Stind);
                        }
                        else
                        {
                            // If the mapped reply is absent, a PRx MISC GET with value 0x55
                            // (described as DSR/nd) still counts as a pass.
                            Prx_Res = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MISC, (MsgDecodedEnum)MPPMisc.GET, 0x55, out msEl, Stind, Spind, false, MsgCategory.PRU_RESULTS_DATA);
                            if (Prx_Res != null)
                            {
                                testobj.UpdateTestResult(TestResult.Positive);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, Prx_Res, "");
                                testobj.UpdateTestDesc($@"PRx: DSR/nd at {Prx_Res.dStartTime}s");
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Negative);
                                testobj.UpdateTestDesc($@"[{TestDescriptionStatus.FailText}]: PRx response not found");
                            }
                        }
                    }
                    else
                    {
                        // For a parameter whose flag is false, only the 0x55 MISC GET reply
                        // passes.
                        testobj.UpdateTestDesc("PRx does not support requested parameter");
                        Prx_Res = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MISC, (MsgDecodedEnum)MPPMisc.GET, 0x55, out msEl, Stind, Spind, false, MsgCategory.PRU_RESULTS_DATA);
                        if (Prx_Res != null)
                        {
                            testobj.UpdateTestResult(TestResult.Positive);
                            testobj.UpdateTestDesc($@"PRx: DSR/nd, {Prx_Res.dStartTime}s");
                            Stind = Map_update_itest(Prx_Res, testobj, Stind);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Negative);
                            testobj.UpdateTestDesc($@"[{TestDescriptionStatus.FailText}]: PRx DSR/nd not found");
                        }
                    }
                }
                else
                {
                    // Without the PTx status record no PRx reply is searched for, and the sequence
                    // is marked for retest.
                    testobj.UpdateTestResult(TestResult.ToBeRetested);
                    testobj.UpdateTestDesc($@"[{TestDescriptionStatus.INC}]: PTx GET not found after DSR/POLL");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        #endregion

    }
}
