/*
 * Runs the PRx GET response-time check: it captures PTx/PRx traffic on the tester and then checks
 * that the PRx answers each PTx FSK GET request within 1000 ms. The constructor reads the SDF
 * inputs and decides whether the test applies at all; ExecuteTestcase and ValidateTest both do
 * nothing when it does not. ValidateTest passes the captured messages through ValidateSubtest,
 * then ValidateTestExecution, which walks one sequence per selected GET assertion. Each sequence
 * narrows a start/stop message-index window before Verify_prx_response looks for the GET and its
 * reply inside it. Per-sequence results are added to itest1, and the finally block in
 * ValidateSubtest folds itest1 into the main result.
 */
using AppFrameWork;
using DorvoNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Other_MPP_Test
{
    public class TD_1_10_6_2_MPP_PRX_CPX_MISC_GET_RESPONSE_TIME:iTestCase
    {
        #region "PROPERTIES"
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        private TestCaseDetails testObj = null;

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
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion


        /// <summary>
        /// SDF input bytes built from PrxGetReqParamInfo in the constructor; the same list is sent
        /// to the tester before the service starts.
        /// </summary>
        private List<byte> SDFInputs = null;

        /// <summary>
        /// Set once in the constructor from the SDF inputs; when false, neither execution nor
        /// validation does anything.
        /// </summary>
        private readonly bool IsOtherMPPSupport = false;
        /// <summary>
        /// Holds every per-sequence result; ValidateSubtest's finally block merges it into the main
        /// test result even when validation returns early.
        /// </summary>
        private QITestResult itest1 = new QITestResult("Verify PRx responds to the PTx FSK GET request within tgetresponse", (int)TestType.Functional);
        /// <summary>
        /// Maps each GET parameter number (1 to 4, the keys of PrxParamInfo) to whether the PRx
        /// supports it according to the SDF settings. ValidateSubtest rebuilds it and requires
        /// exactly four entries.
        /// </summary>
        private Dictionary<int, bool> PrxGetReqParamInfo = new Dictionary<int, bool>();
        /// <summary>
        /// Number of GET sequences to validate, taken from the first value returned by
        /// AddSDFInputsToDict in ValidateSubtest.
        /// </summary>
        private int TotalSelectedCnt = 0;
        /// <summary>
        /// (1, MsgType.MT_DSR_WPT_PING_RESTART_Y_7_ND_0),
        /// (2, MsgType.MT_DSR_WPT_NEGOTIATION_Y_7_ND_0),
        /// (3, MsgType.MT_DSR_SUTYPE_Y_4_ROLES_Y_5_MAX_CMU_Y_PLA_Y_HALL_Y_COMMSPWR_7_ND_0),
        /// (4, MsgType.MT_DSR_WPT_EXTENDED_EPP_CAPABILITY_EDS_Y_4_MLS_2_MIS_7_ND_0);
        /// </summary>
        private readonly Dictionary<int, MsgType> PrxParamInfo = new Dictionary<int, MsgType>()
        {
            {1,MsgType.MT_DSR_WPT_PING_RESTART_Y_7_ND_0},//Table 6-13
            {2,MsgType.MT_DSR_WPT_NEGOTIATION_Y_7_ND_0},//6.3.23.2 DSR/wpt_negotiation , byte-1, bit-7
            {3,MsgType.MT_DSR_SUTYPE_Y_4_ROLES_Y_5_MAX_CMU_Y_PLA_Y_HALL_Y_COMMSPWR_7_ND_0},
            {4,MsgType.MT_DSR_WPT_EXTENDED_EPP_CAPABILITY_EDS_Y_4_MLS_2_MIS_7_ND_0}
        };
        //The Prx support parameters
        private List<int> SupportedParamValue = new List<int>();
        /// <summary>
        /// Parameter numbers in sequence order: entry i names the parameter that sequence i+1 is
        /// expected to request. It should hold at least TotalSelectedCnt entries.
        /// </summary>
        private List<int> TempSupportedParamValue = new List<int>();


        #region "TEST CONSTRUCTOR"
        /// <summary>
        /// Fills PrxGetReqParamInfo and SDFInputs before IsOtherMPPSupport is computed from them,
        /// so the support decision depends on that order.
        /// </summary>
        public TD_1_10_6_2_MPP_PRX_CPX_MISC_GET_RESPONSE_TIME()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
            SDFInputs=ObjComm.obj_MPPhelper.AddSDFInputsToDict(PrxGetReqParamInfo);
            IsOtherMPPSupport= ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CPX_GET_PRxResponseTime,SDFInputs);
        }
        #endregion

        #region "TEST EXECUTION"
        /// <summary>
        /// Only runs when the SDF marks the check as supported. It pushes the SDF inputs to the
        /// tester, starts the service and runs tester test case 2 on all frequencies. It then
        /// waits, stores the captured messages as one validation helper and stops the service.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retvalue = false;
            if (IsOtherMPPSupport)//CPX support
            {
                //Update other MPP output
                 ObjComm.objTester.ObjTesterAPI.SetOtherMPPSDFInut(SDFInputs);
                //Starts service
                ObjComm.Start_Service(testCase.TestId, null, false);
                // The wait scales with the number of selected test cases: for example, 3 selected
                // cases give three times the per-case constant.
                int iTestTimerInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                CoilType _kHz = CoilType.CoilTypeAll;
                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PT_TO_BE_DETERMINED, true, OperatingFrequency.OpFreqAll);
                ObjComm.waitforvalidMsgs((int)MPP_TestCase_Phase_TPT.PT_TO_BE_DETERMINED, iTestTimerInSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, _kHz));
                //Stop service
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            return retvalue;
        }
        #endregion
        #region "Validation"
        /// <summary>
        /// Validation only runs when a capture was stored. With no helper in the list the result
        /// becomes Blocked, and when the test is unsupported the result is left untouched.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false; 
            if (IsOtherMPPSupport)
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds the SDF-derived tables and gates on their shape: four parameter entries and a
        /// two-value note. Fewer entries skip validation, and only the finally block runs. Both the
        /// 128 kHz and 360 kHz assertions must pass in that order, because each advances
        /// start_index for the next search. Any exception is logged, and itest1 is still merged
        /// into testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retvalue = false;
            try
            {
                // Fresh containers are required because AddSDFInputsToDict fills the ones passed
                // to it; reusing the constructor's dictionary would keep stale entries.
                PrxGetReqParamInfo = new Dictionary<int, bool>();
                TempSupportedParamValue = new List<int>();
                var PrxNote = ObjComm.obj_MPPhelper.AddSDFInputsToDict(PrxGetReqParamInfo, TempSupportedParamValue);
                if (PrxGetReqParamInfo.Count == 4 && PrxNote.Count == 2)
                {
                    // SupportedParamValue is a copy so Verify_prx_response can remove entries from
                    // it while TempSupportedParamValue keeps the original order for naming
                    // sequences.
                    SupportedParamValue = new List<int>(TempSupportedParamValue);
                    TotalSelectedCnt = PrxNote[0];
                    AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                    int start_index = 0;
                    int iStopIndex = QiPktData.tcParams.TestStopInd;
                    bool bRetvalue = false;
                    bRetvalue = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref start_index, "128kHz");
                    if (!bRetvalue)
                    {
                        return retvalue;
                    }
                    
                    bRetvalue = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref start_index, "360kHz");
                    if (!bRetvalue)
                    {
                        return retvalue;
                    }
                    // The window runs from the index after the 360 kHz assertion to the capture's
                    // test stop index.
                    ValidateTestExecution(QiPktData, start_index, iStopIndex);
                }

            }
            catch (Exception ex)
            {
                //Write Logs
               FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                ///Update main result
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1});
            }
            return retvalue;
        }
        //Performs Assertion+DSR Seq Execution Testing 
        private void ValidateTestExecution(QIvalidationhelper QiPktData, int StInd, int SpInd)
        {
            // Matches GET assertions to sequences. Each sequence first finds the initiate, then
            // either a GET_TIME no-data message or, failing that, the extended control error path.
            // Only after that does it look for the PTx GET and PRx reply. StInd only moves
            // forward, and SpInd is reset per sequence to the next assertion's index.
            try
            {
                // Both bounds are exclusive: with StInd 10 and SpInd 90, assertions at indices 11
                // to 89 qualify.
                var SeqValidations = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.MT_DSR_WPT_REQUEST_TO_TERMINATE_Y_CONFIGURATION_N_GET_PROP_W4091_L5_9_ND_0 && x.msgCategory == MsgCategory.ASSERTION);
                // Extra assertions are ignored; fewer than TotalSelectedCnt blocks the whole check
                // without looking at any sequence.
                if (SeqValidations.Count >= TotalSelectedCnt)
                {
                    //To ensure we have only specified number of Assertion validations
                    SeqValidations = SeqValidations.Take(TotalSelectedCnt).ToList();
                    for (int index = 0; index < SeqValidations.Count; index++)
                    {
                        // The sequence name uses the parameter expected at this position: index 0
                        // with TempSupportedParamValue {2, 4} gives "SEQUENCE-1 - Param-2".
                        var curr_seq = new QITestResult($"SEQUENCE-{index + 1} - Param-{TempSupportedParamValue[index]}", (int)TestType.Sequence);
                        // The search for the initiate starts from the StInd left by the previous
                        // sequence, so sequences are found in capture order.
                        var initiate = ObjComm.obj_MPPhelper.HandleAssertionStartIndex(QiPktData.allmgs, MsgType.MT_DSR_WPT_REQUEST_TO_TERMINATE_Y_CONFIGURATION_N_GET_PROP_W4091_L5_9_ND_0, StInd, SpInd);
                        if (initiate != null)
                        {
                            //If initiate prsent then update start index
                            StInd = initiate.iMsgInd;
                            // Each sequence window ends at the next assertion; the last one ends
                            // at the test stop index. For example, assertions at 40 and 75 give
                            // windows up to 75 and up to the stop index.
                            SpInd = index == (SeqValidations.Count - 1) ? QiPktData.tcParams.TestStopInd : SeqValidations[index + 1].iMsgInd;
                            // A GET_TIME no-data message in the window becomes the new start
                            // point; without it, the extended control error path must succeed
                            // before the response is checked.
                            var expGetMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MT_SDF_GET_TIME, MsgDecodedEnum.NO_DATA_AFTER_REQUEST, out QIMsgElement iQIElement, StInd, SpInd, false, MsgCategory.GETREQRESP);
                            if (expGetMsg != null)
                            {
                                StInd = expGetMsg.iMsgInd;
                                Verify_prx_response(QiPktData, curr_seq, TempSupportedParamValue[index], StInd, SpInd);
                            }
                            else
                            {
                                var sFound = Verify_cts_2_3(QiPktData, curr_seq, StInd, SpInd);
                                StInd = sFound.Item2;
                                if (sFound.Item1)
                                {
                                    Verify_prx_response(QiPktData, curr_seq, TempSupportedParamValue[index], StInd, SpInd);
                                }
                            }

                            // The sequence is added even when its checks marked it Blocked or
                            // FAIL, so every attempted sequence shows up in the report.
                            itest1.AddTest(curr_seq, true);
                        }
                        else
                        {
                            // A missing initiate stops the loop; later sequences are not
                            // attempted.
                            itest1.UpdateTestResult(TestResult.Blocked);
                            itest1.UpdateTestDesc("[INC]PTx: Get Request assertion was not found");
                            break;
                        }
                    }
                    // Verify_prx_response removes each parameter whose GET was seen, so anything
                    // left over is a parameter the PTx never requested; its ordinals are listed in
                    // the Blocked description.
                    if (SupportedParamValue.Count > 0)
                    {
                        string DiscrepancyList = string.Join(", ", SupportedParamValue.Select(num => StaticHelpers.GetOrdinal(num)));
                        itest1.UpdateTestResult(TestResult.Blocked);
                        itest1.UpdateTestDesc("PTx: Did not request for " + DiscrepancyList + " sequence");
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Blocked);
                    itest1.UpdateTestDesc($"[{TestDescriptionStatus.UNC}]: Required number of initiates for Get request was not found");
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }

        /// <summary>
        /// Returns whether the path after an extended control error was confirmed, plus the index
        /// to continue from. The index only advances when ValiadateATNWithDSRPOLL reports a
        /// position past StInd; otherwise the original StInd comes back with false. A null packet
        /// helper returns (false, StInd) without touching the result.
        /// </summary>
        private (bool, int) Verify_cts_2_3(QIvalidationhelper QiPktData, QITestResult testobj, int StInd, int Spind)
        {
            bool retVal = false;
            try
            {
                if (QiPktData != null)
                {
                    var ptx_ed = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MT_SDF_EXTENDED_CONTROL_ERROR_17_ND, StInd, Spind, true, MsgCategory.CTS);//Test guidance say only CTS messages
                    if (ptx_ed != null)
                    {
                        int iPrx_Update = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, testobj, StInd, Spind,new List<MsgType>() { MsgType.MT_SDF_EXTENDED_CONTROL_ERROR_17_ND} , false, MsgCategory.CTS);
                        // A returned index that is not beyond StInd counts as not found, so the
                        // caller skips the response check.
                        if (iPrx_Update > StInd)
                        {
                            StInd = iPrx_Update;
                            retVal = true;
                        }
                    }
                    else
                    {
                        // A missing error packet blocks this sequence only; the caller still adds
                        // it to itest1.
                        testobj.UpdateTestResult(TestResult.Blocked);
                        testobj.UpdateTestDesc($"[{TestDescriptionStatus.UNC}]: Extended control error packet was not found, verify the setup and rerun");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return (retVal, StInd);
        }

        /// <summary>
        /// Returns the message's index when msg is non-null and maps it into the result, so callers
        /// can chain it to move their start index. With a null msg the result is left alone and
        /// Stind comes back unchanged.
        /// </summary>
        private int Map_update_itest(QIMsg msg, QITestResult testobj,int Stind)
        {
            int Found_Stind = Stind;
            try
            {
                if(msg!=null)
                {
                    Found_Stind = msg.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return Found_Stind;
        }


        /// <summary>
        /// Looks for the PTx GET whose decoded parameter equals get_parameter, then chooses the
        /// expected PRx reply from PrxGetReqParamInfo. A supported parameter expects its
        /// PrxParamInfo message, and a DSR/nd with decoded value 85 is accepted as a PASS without a
        /// timing check. An unsupported parameter must get that DSR/nd, and it is timed. The StInd
        /// updates are local and do not reach the caller.
        /// </summary>
        private void Verify_prx_response(QIvalidationhelper QiPktData, QITestResult testobj, int get_parameter, int StInd, int Spind)
        {

            try
            {
                var get = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MT_COMM_FSK_ANA_PING_ID_0_ND, MsgDecodedEnum.GET_PARAMETER, (double)get_parameter, out QIMsgElement qiele, StInd, Spind, false, MsgCategory.DSR);
                if (get != null)
                {
                    int prev_int = get_parameter;
                    StInd = Map_update_itest(get, testobj, StInd);
                    // Marks this parameter as requested, so ValidateTestExecution does not list it
                    // as missing.
                    if (SupportedParamValue.Contains(get_parameter))
                        SupportedParamValue.Remove(get_parameter);
                    testobj.UpdateTestDesc($"PTx: GET[parameter = {prev_int}], {get.dStartTime}s");
                    // The PrxGetReqParamInfo lookup below expects a key for every parameter
                    // number; ValidateSubtest's four-entry check is what provides those keys.
                    QIMsg resp = null;
                    //if we capture get packet well and good, get it fsk request bytes and search for response	
                    if (PrxGetReqParamInfo[prev_int])
                    {
                        //Check PRx supports the requested parameter	
                        if (PrxParamInfo[prev_int] == MsgType.MT_DSR_WPT_NEGOTIATION_Y_7_ND_0)
                        {
                            // The negotiation reply must also carry the decoded WPT_NEGOTIATION
                            // value 2 to count; the other parameters only need the message type
                            // within the window.
                            resp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs,PrxParamInfo[prev_int], MsgDecodedEnum.WPT_NEGOTIATION, 2, out qiele, StInd, Spind, false, MsgCategory.CTS);
                        }
                        else
                        {
                            resp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, PrxParamInfo[prev_int], StInd, Spind, false, MsgCategory.CTS);
                        }
                        if (resp != null)
                        {
                            testobj.UpdateTestDesc($"PRx: Response {resp.dStartTime}s");
                            //CPX SPECIFIC GET RESPONSE 
                            Verify_time_get_response(get, resp, testobj);
                            StInd = Map_update_itest(resp, testobj, StInd);
                        }
                        else
                        {
                            //Didnot got any response, check for DSR/NoData
                            resp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MT_SDF_GET_TIME, MsgDecodedEnum.NO_DATA_AFTER_REQUEST, 85, out qiele, StInd, Spind, false, MsgCategory.CTS);
                            // In this fallback the result is set to PASS directly, and the DSR/nd
                            // is not timed against the GET.
                            if (resp != null)//Added to ensure we got reponse
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, resp);
                                testobj.UpdateTestDesc($"PRx: DSR/nd at {resp.dStartTime}s");
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc($"[{TestDescriptionStatus.NRP}]: PRx response not found");
                            }
                        }
                    }
                    else
                    {
                        //If not supported as per GVT setting, always expect DSR/nd response		
                        testobj.UpdateTestDesc($"PRx does not support requested parameter");
                        //Didnot got any response, check for DSR/NoData
                        resp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MT_SDF_GET_TIME, MsgDecodedEnum.NO_DATA_AFTER_REQUEST, 85, out qiele, StInd, Spind, false, MsgCategory.CTS);
                        // For an unsupported parameter, the DSR/nd is the expected reply, so it
                        // goes through the same 1000 ms timing check as a real response.
                        if (resp != null)//Added to ensure we got reponse
                        {
                            testobj.UpdateTestDesc($"PRx: DSR/nd, {resp.dStartTime}s");
                            //CPX SPECIFIC GET RESPONSE 
                            Verify_time_get_response(get, resp, testobj);
                            StInd = Map_update_itest(resp, testobj, StInd);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc($"[{TestDescriptionStatus.NRP}]: PRx DSR/nd not found");
                        }
                    }
                }
                else
                {
                    // Without the GET, no reply is searched for and the sequence is Blocked rather
                    // than failed.
                    testobj.UpdateTestResult(TestResult.Blocked);
                    testobj.UpdateTestDesc($"[{TestDescriptionStatus.UNC}]: PTx GET not found after DSR/POLL");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

        }


        /// <summary>
        /// Measures from the end of the GET to the start of the reply, in milliseconds. For
        /// example, a GET stopping at 12.30 s and a reply starting at 12.75 s give about 450 ms, a
        /// PASS, while a reply at 13.50 s gives about 1200 ms, a FAIL. Nothing is recorded when
        /// either message is null.
        /// </summary>
        private void Verify_time_get_response(QIMsg get, QIMsg response, QITestResult testobj)
        {
            try
            {
                if (response != null && get != null)
                {
                    double req_stop = get.dStopTime;
                    double res_start = response.dStartTime;
                    double tgetresponse = (res_start - req_stop) * 1000;//ms
                    string no = "";
                    //%After receiving a FSK PRx SHALL respond to the FSK request no later than tgetresponse
                    if (tgetresponse <= 1000)
                    {
                        // The limit is inclusive: exactly 1000 ms passes.
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        no = $"[{TestDescriptionStatus.NRP}] ";
                    }
                    testobj.UpdateTestDesc($"{no}tgetresponse: obtained [{tgetresponse}ms], limit[≤1000ms]");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        #endregion
    }
}
