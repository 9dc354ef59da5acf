/*
 * Checks that the receiver answers each of four transmitter Get requests within 2000 ms.
 * ExecuteTestcase takes one capture and stores it as a single validation helper. ValidateTest
 * passes that helper to ValidateSubTest, which checks the 128kHz and 360kHz assertions and then
 * lets ValidateTestExecution run the first four UI Get_Request assertions through
 * ProcessAssertion. Each step narrows a start/stop index window over the captured messages to find
 * the Get request, the DSR or extended control error path, and the receiver's reply, then adds a
 * per-parameter sub-result to itest1. SupportedParamValue, currMsgName and msgNameUI are instance
 * state shared by these calls, so the calls depend on running in this order on one object.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Other_MPP_Tests
{
    public class MPP_PRX_CPX_MISC_GET_RESPONSE : TCExecutionAbstract
    {
        /// <summary>
        /// Number of UI Get_Request assertions required; with fewer the result is inconclusive, and
        /// with more only this many are processed.
        /// </summary>
        int TotalSelectedCnt = 4;
        /// <summary>
        /// Most recent Get-to-response delay in milliseconds, overwritten by each
        /// MeasureTgetresponsetimeout call.
        /// </summary>
        double getTresponse = 0.0;
        /// <summary>
        /// Parameters still waiting for a matching Get request. VerifyPRxResponse removes each one
        /// it finds, and any left at the end are reported as missing. Nothing refills the list, so
        /// one instance covers one validation run.
        /// </summary>
        private List<int> SupportedParamValue = new List<int>() { 1, 2, 3, 4 };
        /// <summary>
        /// Aggregate result that collects every per-parameter sub-result; ValidateSubTest merges it
        /// into the test case result in its finally block.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx responds with requested packet within tgetresponsetimeout <= 2000ms", 1);
        /// <summary>
        /// Track Parameter Supported By PRx
        /// </summary>
        readonly Dictionary<int, MsgType> PrxParamInfo = new Dictionary<int, MsgType>
        {
            { 1, MsgType.Capabilities},
            { 2, MsgType.ExtIdentification},
            { 3, MsgType.Charge_Status},
            { 4, MsgType.MFI}
        };
        /// <summary>
        /// Short packet name of the parameter being processed, used in result descriptions;
        /// GetPrxResponse replaces it with DSR/nd for unsupported charge status.
        /// </summary>
        string msgNameUI = "";
        /// <summary>
        /// Response packet type for the current parameter. ProcessAssertion assigns it through
        /// TryGetValue before GetPrxResponse reads it, so the initial value is never used for a
        /// search.
        /// </summary>
        MsgType currMsgName = MsgType.InterfaceECoilRef;
        public MPP_PRX_CPX_MISC_GET_RESPONSE()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Writes a static member of MPP_Helper, so the setting is shared with every other user
            // of that helper, not only this instance.
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.objTester.ObjTesterAPI.SetOtherMPPSDFInut(new List<byte>{ 4, 15 });
            ObjComm.Start_Service(testCase.TestId);
            // The wait grows with the number of selected test cases: the per-case constant in
            // seconds times MPP_Helper.noOfTestCaseSel.
            int timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType coiltype10 = CoilType.HWCompatibleCoil;
            ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Ping_Phase_extTimeoutControlError_2s, true);
            ObjComm.waitforvalidMsgs(10, timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Only one capture is stored, and ValidateTest reads it at index 0.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype10));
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
            // An empty list means ExecuteTestcase stored no capture, so the else branch marks the
            // case inconclusive.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            try
            {
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                int beginIdx = 0;
                // The capture's test stop index is the upper bound for every Get request search
                // that follows.
                int endIdx = QiPktData.tcParams.TestStopInd;
                bool b_assertion_check = false;

                // beginIdx is passed by reference to both assertion checks and then used as the
                // lower bound for ValidateTestExecution, so the index the checks leave in it
                // decides where the Get request search begins.
                b_assertion_check = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref beginIdx, "128kHz", true);
                if (!b_assertion_check) return status;

                b_assertion_check = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref beginIdx, "360kHz", true);
                if (!b_assertion_check) return status;

                ValidateTestExecution(QiPktData, beginIdx, endIdx);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                // Runs after early returns and exceptions too, so itest1 is merged into the test
                // object on every path.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1 });
            }

            return status;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        /// <summary>
        /// Fallback used when no DSR follows the Get request. It needs an ExtControlError
        /// advertisement in the window, then lets ValiadateATNWithDSRPOLL find the ATN with
        /// DSR/POLL. It returns true and the new start index only if the returned index is past
        /// StInd; otherwise it returns false with StInd unchanged, as it also does for a null
        /// helper.
        /// </summary>
        private (bool, int) Verify_Step_2_3(QIvalidationhelper QiPktData, QITestResult testobj, int StInd, int Spind)
        {
            bool flag = false;
            try
            {
                if (QiPktData != null)
                {
                    QIMsg msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ExtControlError, StInd, Spind, true, MsgCategory.Adverstisement);
                    if (msg != null)
                    {
                        int returnindex = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, testobj, StInd, Spind, 
                            new List<MsgType>() { MsgType.ExtControlError }, false, MsgCategory.Adverstisement);
                        if (returnindex > StInd)
                        {
                            StInd = returnindex;
                            flag = true;
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.UpdateTestDesc($"[{TestDescriptionStatus.INCONC}]: Extended control error packet was not found, verify the setup and rerun");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_With_StackTrace, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return (flag, StInd);
        }
        /// <summary>
        /// Returns the message's index as the new start position and maps the message into the
        /// result; with a null message the start index comes back unchanged.
        /// </summary>
        private int Map_update_itest(QIMsg msg, QITestResult testobj, int Stind)
        {
            int inc = Stind;
            try
            {
                if (msg != null)
                {
                    inc = msg.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_With_StackTrace, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return inc;
        }
        private void MeasureTgetresponsetimeout(QITestResult testobj, int Stind, QIMsg ptx_get, QIMsg prx_response)
        {
            // Times are in seconds, so the difference is scaled to milliseconds. A Get ending at
            // 3.250s and a response starting at 3.400s give 150ms, which passes; exactly 2000ms
            // also passes.
            getTresponse = (prx_response.dStartTime - ptx_get.dStopTime) * 1000;
            if (getTresponse <= 2000)
            {
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc($"PRx: {msgNameUI} response logged at {prx_response.dStartTime}s \n" +
                                       $"Response obtained within {getTresponse}ms [<= 2000ms]");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, prx_response);
            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc($"PRx: {msgNameUI} response logged at {prx_response.dStartTime}s \n" +
                                       $"Response obtained within {getTresponse}ms [>= 2000ms]");
                // On failure the Get packet is mapped into the result instead of the response.
                Stind = Map_update_itest(ptx_get, testobj, Stind);
            }
            // The measurement is recorded for both outcomes, keyed on the Get packet's stop time,
            // with the value in milliseconds.
            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.GetResponse, ptx_get.dStopTime, getTresponse,
                                                              Measurement_Unit.Second, Measurement_Unit_Prefix.m));
        }
        private void ValidateTestExecution(QIvalidationhelper qiPktData, int startIdx, int stopIdx)
        {
            try
            {
                // Only UI-category Get_Request assertions strictly between the two bounds count;
                // both ends are exclusive.
                var prxAssertions = qiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > startIdx
                                                                            && x.iMsgInd < stopIdx && x.msgType == MsgType.Get_Request && x.msgCategory == MsgCategory.UI);
                if (prxAssertions.Count < TotalSelectedCnt)
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc($"[{TestDescriptionStatus.INCONC}]: Required number of initiates for Get request was not found");
                    return;
                }

                // The loop stops at the first assertion ProcessAssertion rejects, and the
                // remaining assertions are not checked.
                var assertions = prxAssertions.Take(TotalSelectedCnt).ToList();
                for (int i = 0; i < assertions.Count; i++)
                {
                    bool status = ProcessAssertion(qiPktData, assertions, ref startIdx, ref stopIdx, i);
                    if (!status) break;
                }
                // Any parameter still in the list never had a matching Get packet found, including
                // those skipped after an early stop. Such parameters are listed by ordinal and the
                // result is set to inconclusive.
                if (SupportedParamValue.Count > 0)
                {
                    var Missing_Param = string.Join(", ", SupportedParamValue.Select(num => StaticHelpers.GetOrdinal(num).ToString()));
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc($"PTx: Did not request for {Missing_Param} sequence");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_With_StackTrace, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }


        // Helper method to process each assertion
        private bool ProcessAssertion(QIvalidationhelper qiPktData, List<AssersionMsg> assertions, ref int startIdx, ref int stopIdx, int index)
        {
            // Reads the requested parameter from the assertion. TryGetValue writes currMsgName
            // even when it fails, and a value missing from PrxParamInfo ends the loop.
            int getPrxParam = (int)assertions[index].assertionMsgElements.GetMsgElement(MsgDecodedEnum.BRIVATRAPrxParameter)?.DecodedVal;
            if (!PrxParamInfo.TryGetValue(getPrxParam, out currMsgName))
            {
                return false;
            }
            msgNameUI = ((MsgType)currMsgName).GetPacketShortForm();
            var test1 = new QITestResult($"SEQUENCE-{getPrxParam}, Param-{getPrxParam} [{msgNameUI}]", 0);
            //Verify Get req
            iMsg msg = ObjComm.obj_MPPhelper.HandleAssertionStartIndex(qiPktData.allmgs, MsgType.Get_Request, startIdx, stopIdx);

            // Check if `msg` is null (assertion not found)
            if (msg == null)
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]PTx: Get Request assertion was not found");
                return false;
            }
            // Update start index and stop index
            startIdx = msg.iMsgInd;
            // Each window ends at the next assertion's index, or at the test stop index for the
            // last one. For example, with assertions at 10, 50, 90 and 130 the second is searched
            // up to 90. Both indexes are ref, so the next iteration starts from where this one
            // ended.
            stopIdx = index == assertions.Count - 1
                       ? qiPktData.tcParams.TestStopInd
                       : assertions[index + 1].iMsgInd;
            //Verify DSR packet after Get request assertion
            QIMsg dsrMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiPktData.allmgs, MsgType.Data_Stream_Response, MsgDecodedEnum.DSRResponse,
                                                    out QIMsgElement dsrElement, startIdx, stopIdx, false, MsgCategory.ALL);
            // If a DSR follows the Get assertion, the receiver's Get packet is searched after it;
            // otherwise the extended control error path has to succeed first.
            if (dsrMsg != null)
            {
                startIdx = dsrMsg.iMsgInd;
                VerifyPRxResponse(qiPktData, test1, getPrxParam, startIdx, stopIdx);
            }
            else
            {
                var (verified, updatedStartIdx) = Verify_Step_2_3(qiPktData, test1, startIdx, stopIdx);
                startIdx = updatedStartIdx; // Update startIdx based on result
                if (verified)
                {
                    VerifyPRxResponse(qiPktData, test1, getPrxParam, startIdx, stopIdx);
                }
                else 
                {
                    return false;
                }
            }
            // The sub-result is attached only when a response check ran; early returns leave it
            // out of itest1.
            itest1.AddTest(test1, true);
            return true;
        }

        private void VerifyPRxResponse(QIvalidationhelper QiPktData, QITestResult testobj, int getParameter, int Stind, int Spind)
        {
            try
            {
                QIMsg msg = null; QIMsgElement response;
                // Looks in the window for a Response-category Get_Request that carries the same
                // parameter value.
                msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Get_Request,
                                                MsgDecodedEnum.BRIVATRAPrxParameter, getParameter, out response, Stind, Spind, false, MsgCategory.Response);
                if (msg == null)
                {
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.UpdateTestDesc($"[{TestDescriptionStatus.INCONC}]: PTx failed to send Get request of {msgNameUI} after DSR/POLL");
                    return;
                }
                // The parameter counts as requested once its Get packet is found, even if the
                // receiver's reply later fails.
                SupportedParamValue.Remove(getParameter);
                // The reply search starts at the Get packet's index.
                Stind = Map_update_itest(msg, testobj, Stind);
                testobj.UpdateTestDesc($"PTx: GET[parameter = {getParameter}], {msg.dStartTime}s");

                QIMsg prxResponse = GetPrxResponse(QiPktData, testobj, getParameter, Stind, Spind);
                if (prxResponse != null)
                {
                    MeasureTgetresponsetimeout(testobj, Stind, msg, prxResponse);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc($"[{TestDescriptionStatus.ERROR}]: PRx failed to responsd with {msgNameUI}");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_With_StackTrace, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        private QIMsg GetPrxResponse(QIvalidationhelper QiPktData, QITestResult testobj, int param, int Stind, int Spind)
        {
            // Reads currMsgName, so ProcessAssertion must already have set it for this parameter.
            // For extended identification the reply must also carry a DefaultPowerIn element with
            // value 2.
            if (currMsgName == MsgType.ExtIdentification)
            {
                return ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, PrxParamInfo[param], MsgDecodedEnum.DefaultPowerIn,
                                                                                2, out QIMsgElement _, Stind, Spind, false, MsgCategory.Adverstisement);
            }
            else if (currMsgName == MsgType.Charge_Status && !QIHelper.prxChargeStatus_support_MPTPT)
            {
                msgNameUI = "DSR/nd";
                testobj.UpdateTestDesc($"PRx does not support requested parameter");
                return ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Data_Stream_Response, MsgDecodedEnum.DSRResponse,
                                                (int)EEPErrorCode.nRsp_since_DSR_nd_because_PRx_do_not_support_ChargeStatus, out QIMsgElement _, Stind, Spind, false, MsgCategory.Adverstisement);
            }
            // Every other parameter only needs a packet of the mapped type; param is always a key
            // here because ProcessAssertion checked it with TryGetValue.
            return ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, PrxParamInfo[param], Stind, Spind, false, MsgCategory.Adverstisement);
        }
    }
}
