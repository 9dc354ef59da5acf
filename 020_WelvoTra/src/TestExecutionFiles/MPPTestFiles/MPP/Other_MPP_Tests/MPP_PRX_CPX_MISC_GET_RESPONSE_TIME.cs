/*
 * Checks that the PRx answers each of four FSK GET requests from the PTx within a 1000 ms limit.
 * ExecuteTestcase sets a tester input, captures the run and wraps it in a QIvalidationhelper.
 * ValidateSubTest checks the 128 kHz and 360 kHz assertions, then ValidateTestExecution walks the
 * first four GET assertions. Each assertion goes through ProcessAssertion, VerifyPRxResponse,
 * GetPrxResponse and Verify_time_get_response. These share the fields currMsgName and msgNameUI,
 * so they must run in that order, for one parameter at a time. Each parameter whose GET request is
 * found is removed from SupportedParamValue, and any left at the end are reported as not
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AppFrameWork;
using QiDataResultsModel;
using static AppFrameWork.StaticHelpers;
using WelvoTra.MPP_Development;
using static AppFrameWork.ExtensionMethods;
using static AppFrameWork.EnumHelper;
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Other_MPP_Tests
{
    /// <summary>
    /// Class containing code to execute MPP_PRX_CPX_MISC_GET_RESPONSE_TIME.
    /// </summary>
    public class MPP_PRX_CPX_MISC_GET_RESPONSE_TIME : TCExecutionAbstract
    {
        /// <summary>
        /// Parent result; ProcessAssertion adds each completed sequence to it as a child.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx responds to the PTx FSK GET request within tgetresponse", 1);
        /// <summary>
        /// Number of GET assertions that must be present; only this many are processed.
        /// </summary>
        int TotalSelectedCnt = 4;
        /// <summary>
        /// Parameters still waiting for a matching GET request. VerifyPRxResponse removes each one
        /// it finds, so this list holds only for one validation run of this instance.
        /// </summary>
        List<int> SupportedParamValue = new List<int>() { 1, 2, 3, 4 };
        /// <summary>
        /// Maps a GET parameter to the response type expected from the PRx; a parameter outside
        /// this map stops the sequence loop.
        /// </summary>
        private readonly Dictionary<int, MsgType> PrxParamInfo = new Dictionary<int, MsgType>()
        {
            { 1, MsgType.RespPRxStatus },     // Sequence 1: GET Parameter = 1
            { 2, MsgType.RespChargeStatus }, // Sequence 2: GET Parameter = 2
            { 3, MsgType.GetPrxChrgStatus }, // Sequence 3: GET Parameter = 3/nd
            { 4, MsgType.RespGetType },      // Sequence 4: GET Parameter = 4
        };
        /// <summary>
        /// ProcessAssertion sets these for each sequence and the later steps for that sequence read
        /// them; GetPrxResponse may replace msgNameUI.
        /// </summary>
        string msgNameUI = "";
        MsgType currMsgName = MsgType.Unknown;
        public MPP_PRX_CPX_MISC_GET_RESPONSE_TIME()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Clears a shared static phase-validation setting on MPP_Helper before this test runs.
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
        }

        /// <summary>
        /// For MPP_PRX_CPX_MISC_GET_RESPONSE_TIME no tasks are done in this method
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// For MPP_PRX_CPX_MISC_GET_RESPONSE_TIME the following tasks are done in this method
        /// 1.Start Service
        /// 2.Start MPPTestCase
        /// 3.Stop Service
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool functionReturn = false;
            // The tester input is set before the service starts, so it is in place for the whole
            // captured run.
            ObjComm.objTester.ObjTesterAPI.SetOtherMPPSDFInut(new List<byte>() { 4, 15 });
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget is the per-case constant multiplied by the number of selected test
            // cases.
            int TEST_CASE_TIME = WelvoTra.MPP_Development.Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType coilInfo = CoilType.NONE;
            ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.LinearPowerTransfer_Vrect, true);
            ObjComm.waitforvalidMsgs(10, TEST_CASE_TIME, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Only the first helper in this list is validated later.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Qi_V1_30_MPP_PRx_Misc, coilInfo));
            ObjComm.Stop_Service(testCase.TestId);
            return functionReturn;
        }


        /// <summary>
        /// For MPP_PRX_CPX_MISC_GET_RESPONSE_TIME this method will do nothing
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// For MPP_PRX_CPX_MISC_GET_RESPONSE_TIME the following tasks are done in this method
        /// 1) Validate the test by analyzing the data.
        /// 2) Set the "iResult" with the appropriate result enum value.
        /// 3) Set the "sResultDesc" with the appropriate result description string.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool functionReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc(@"Could not capture complete messages, Verify the setup and rerun");
            }
            return functionReturn;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var functionReturn = false;
            try
            {

                AssersionMsg Assertion_128 = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg Assertion_360 = QiPktData.tcParams._360kHzAssertion;

                // Searches start at message 0 here, and the two assertion checks move the start
                // forward by ref.
                int START_INDEX = 0;
                int STOP_INDEX = QiPktData.tcParams.TestStopInd;
                bool isAssertionPassed = false;
                isAssertionPassed = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, Assertion_128, ref START_INDEX, "128kHz");
                if (!isAssertionPassed)
                {
                    return functionReturn;
                }
                isAssertionPassed = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, Assertion_360, ref START_INDEX, "360kHz");
                if (!isAssertionPassed)
                {
                    return functionReturn;
                }
                ValidateTestExecution(QiPktData, START_INDEX, STOP_INDEX);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> " + "ValidateSubTest()" + ex);
            }
            finally
            {
                // This runs on every exit, including the early returns and after a logged
                // exception, so itest1 is always merged into the parent result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1 });
            }
            return functionReturn;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        /// <summary>
        /// Fallback used when no Identification DataReq follows the GET assertion. It needs a
        /// bootstrap ExtCtrlError in the window, then asks ValiadateATNWithDSRPOLL for the index it
        /// reached. The step passes only if that index moved past StInd, and the returned index
        /// becomes the new start. With a null helper it returns false with StInd unchanged.
        /// </summary>
        private (bool, int) Verify_cts_2_3(QIvalidationhelper QiPktData, QITestResult testobj, int StInd, int Spind)
        {
            bool Passfail = false;
            try
            {
                if (QiPktData != null)
                {
                    QIMsg bootMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ExtCtrlError, StInd, Spind, true, MsgCategory.Bootstrap);
                    if (bootMsg != null)
                    {
                        int currind = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, testobj, StInd, Spind, new List<MsgType> { MsgType.ExtCtrlError }, false, MsgCategory.Bootstrap, false);
                        if (currind > StInd)
                        {
                            StInd = currind;
                            Passfail = true;
                        }
                    }
                    else
                    {
                        // A missing extended control error marks this sequence INCOMPLETE, not
                        // FAIL.
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);
                        testobj.UpdateTestDesc(String.Format(@"[{0}]: Extended control error packet was not found, verify the setup and rerun", TestDescriptionStatus.INC), -1);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return (Passfail, StInd);
        }
        /// <summary>
        /// Returns the mapped message's index, or Stind unchanged when msg is null, so callers can
        /// always assign the result to their start index.
        /// </summary>
        private int Map_update_itest(QIMsg msg, QITestResult testobj, int Stind)
        {
            int iret = Stind;
            try
            {
                if (msg != null)
                {
                    iret = msg.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg, "");
                }

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return iret;
        }
        private void Verify_time_get_response(QIMsg get, QIMsg response, QITestResult testobj)
        {
            try
            {
                // Nothing is graded when either message is missing; VerifyPRxResponse handles a
                // missing reply itself.
                if (response != null && get != null)
                {
                    double timestamp = get.dStopTime;
                    double timeStamp_resp = response.dStartTime;
                    // Time from the end of the GET to the start of the reply, in ms. A GET ending
                    // at 12.300 s and a reply starting at 12.750 s give 450 ms, which passes; a
                    // reply at 13.500 s gives 1200 ms, which fails. The 1000 ms limit is
                    // inclusive.
                    double value = (timeStamp_resp - timestamp) * 1000;
                    if (value <= 1000)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                    }
                    testobj.UpdateTestDesc(String.Format("PRx: {0} response logged at {1}s \n", msgNameUI, response.dStartTime) +
                        String.Format("tgetresponse: obtained [{0}ms], limit[<=1000ms]", value), -1);
                    // The measurement is stamped with the GET stop time and carries the
                    // millisecond value.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tgetresponse, timestamp, value, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Validates the execution flow for QiPktData within the specified start and stop indices.
        /// </summary>
        /// <param name="qiPktData">QIvalidationhelper object containing assertion data.</param>
        /// <param name="startIdx">The starting index for validation.</param>
        /// <param name="stopIdx">The stopping index for validation.</param>
        private void ValidateTestExecution(QIvalidationhelper qiPktData, int startIdx, int stopIdx)
        {
            try
            {
                // Get all Get Request Assertion sequences
                var assertions = qiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > startIdx && x.iMsgInd < stopIdx && x.msgType == MsgType.ExtCapsError && x.msgCategory == MsgCategory.Capabilities);

                // Check if at least 4 assertions are present
                if (assertions.Count < TotalSelectedCnt)
                {
                    // Fewer than four assertions mark the whole check INCOMPLETE, and none of them
                    // is processed.
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc($"[{TestDescriptionStatus.INC}]: Required number of initiates for Get request was not found");
                    return;
                }

                // Limit the processing to the first four assertions
                List<AssersionMsg> firstFourAssertions = assertions.Take(TotalSelectedCnt).ToList();
                for (int i = 0; i < firstFourAssertions.Count; i++)
                {
                    // startIdx and stopIdx are passed by ref, so each sequence begins where the
                    // previous sequence's searches ended; the loop stops at the first sequence
                    // that cannot continue.
                    bool status = ProcessAssertion(qiPktData, firstFourAssertions, ref startIdx, ref stopIdx, i);
                    if (!status) break;
                }
                // Check if there are unsupported parameters in supported param value list
                if (SupportedParamValue.Count > 0)
                {
                    // Any parameter still in the list had no matching GET request. For example, if
                    // only parameters 1 and 3 were found, 2 and 4 are listed through GetOrdinal
                    // and the result becomes INCOMPLETE.
                    string missingSequences = string.Join(", ", SupportedParamValue.Select(num => StaticHelpers.GetOrdinal(num).ToString()));
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc($"PTx: Did not request for {missingSequences} sequence");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Handles one GET assertion: it reads the parameter, finds the assertion start, bounds the
        /// window by the next assertion, then finds the triggering DataReq or the ExtCtrlError
        /// fallback before checking the PRx reply. It returns false, which stops the loop, when the
        /// parameter is unmapped, the assertion start is missing or the fallback fails. Only when
        /// it returns true is the sequence result added to itest1.
        /// </summary>
        private bool ProcessAssertion(QIvalidationhelper qiPktData, List<AssersionMsg> assertions, ref int startIdx, ref int stopIdx, int index)
        {
            double? decodedVal = assertions[index].assertionMsgElements.GetMsgElement(MsgDecodedEnum.AssertionValue)?.DecodedVal;
            int getParameter = (int)decodedVal.Value;
            // TryGetValue also sets currMsgName, which the later steps for this sequence read.
            if (!PrxParamInfo.TryGetValue(getParameter, out currMsgName))
            {
                return false;
            }
            msgNameUI = currMsgName.GetPacketShortForm();
            QITestResult testobj = new QITestResult($"SEQUENCE-{getParameter}, Param-{getParameter} [{msgNameUI}]");

            // Capture reason for failure
            iMsg reason_getreq = ObjComm.obj_MPPhelper.HandleAssertionStartIndex(qiPktData.allmgs, MsgType.ExtCapsError, startIdx, stopIdx);
            if (reason_getreq == null)
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc($"[INC]PTx: Get Request assertion was not found");
                return false;
            }
            // The window starts at the assertion found here, not at the index the previous
            // sequence reached.
            startIdx = reason_getreq.iMsgInd;

            // The window ends at the next assertion, or at TestStopInd for the last one; with
            // assertions at 100, 200, 300 and 400, the windows end at 200, 300, 400 and
            // TestStopInd.
            stopIdx = (index == assertions.Count - 1) ? qiPktData.tcParams.TestStopInd : assertions[index + 1].iMsgInd;
            // Capture cts-1
            QIMsg get = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiPktData.allmgs, MsgType.DataReq, MsgDecodedEnum.DataReq, out _, startIdx, stopIdx, false, MsgCategory.Identification);
            // An Identification DataReq is the expected trigger, and the GET search starts from
            // it.
            if (get != null)
            {
                startIdx = get.iMsgInd;
                VerifyPRxResponse(qiPktData, testobj, getParameter, startIdx, stopIdx);
            }
            else
            {
                // Handle the case where the Get Request message was not found.
                var (passFail, updatedStartIdx) = Verify_cts_2_3(qiPktData, testobj, startIdx, stopIdx);
                startIdx = updatedStartIdx; // Update startIdx from the function's result.
                if (passFail)
                {
                    VerifyPRxResponse(qiPktData, testobj, getParameter, startIdx, stopIdx);
                }
                else return false;
                // Else, skip proceeding with further validation in this iteration.
            }

            itest1.AddTest(testobj, true);
            return true;
        }

        /// <summary>
        /// Verify PRx responded with the correct packet with valid time
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="testobj"></param>
        /// <param name="getParameter"></param>
        /// <param name="Stind"></param>
        /// <param name="Spind"></param>
        private void VerifyPRxResponse(QIvalidationhelper QiPktData, QITestResult testobj, int getParameter, int Stind, int Spind)
        {
            try
            {
                // Check if PTx sent get request after ping
                QIMsg get = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Get_Request, MsgDecodedEnum.AssertionValue, getParameter, out _, Stind, Spind, false, MsgCategory.XPlrReduced);
                // The GET must carry the same parameter value as the assertion. If none does, the
                // sequence is INCOMPLETE, but the loop still goes on, since ProcessAssertion
                // returns true.
                if (get == null)
                {
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc($"[{TestDescriptionStatus.INC}]: PTx failed to send Get request of {msgNameUI} after DSR/POLL");
                    return;
                }
                // A parameter counts as requested only once a matching GET is found.
                SupportedParamValue.Remove(getParameter);
                // The reply search starts after the GET.
                Stind = Map_update_itest(get, testobj, Stind);
                testobj.UpdateTestDesc($"PTx: GET[parameter = {getParameter}], {get.dStartTime}s");
                // Check if PRx has responded correctly
                QIMsg response = GetPrxResponse(QiPktData, testobj, getParameter, Stind, Spind);
                if (response != null)
                {
                    Verify_time_get_response(get, response, testobj);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc($"[{TestDescriptionStatus.FAIL}]: PRx failed to responsd with {msgNameUI}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Based on the GET request will return
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="testobj"></param>
        /// <param name="param"></param>
        /// <param name="Stind"></param>
        /// <param name="Spind"></param>
        /// <returns></returns>
        private QIMsg GetPrxResponse(QIvalidationhelper QiPktData, QITestResult testobj, int param, int Stind, int Spind)
        {
            // For parameter 2, the reply must be a RespChargeStatus whose RespType decodes to 2.
            if (currMsgName == MsgType.RespChargeStatus)
            {
                return ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, PrxParamInfo[param], MsgDecodedEnum.RespType, 2, out _, Stind, Spind, false, MsgCategory.Bootstrap);
            }
            else if (currMsgName == MsgType.GetPrxChrgStatus && !ElteNor.QIHelper.prxChargeStatus_support_MPTPT)
            {
                msgNameUI = @"DSR/nd";
                testobj.UpdateTestDesc("PRx does not support requested parameter");
                return ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.DataReq, MsgDecodedEnum.DataReq, 0x55, out _, Stind, Spind, false, MsgCategory.Bootstrap);
            }
            else
                return ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, PrxParamInfo[param], Stind, Spind, false, MsgCategory.Bootstrap);
        }
    }
}
