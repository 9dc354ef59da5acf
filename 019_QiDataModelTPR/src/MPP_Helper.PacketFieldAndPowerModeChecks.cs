/*
 * Checks decoded Qi packet lists and firmware assertion lists for MPP test cases, and records
 * PASS, FAIL or NA with a description in a QITestResult. Most methods find a packet or assertion
 * by message type, by message index (iMsgInd) or time window, and by a decoded field value. They
 * then set the result, and UpdateTestResultswithMapping often ties that result to the packet that
 * was found. Ordering is always done by comparing iMsgInd or dStartTime/dStopTime against bounds.
 * Exceptions in several methods are written to the framework debug logger and are not rethrown, so
 * those methods then return null and may leave the test result partly updated.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {

        /// <summary>
        /// Description: updates iTestResult by verify_expectedPacket
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="phase"></param>
        /// <param name="RequestMsgType"></param>
        /// <param name="msgdecode"></param>
        /// <param name="expectedValue"></param>
        /// <param name="expectedResponse"></param>
        /// <param name="isfail"></param>
        /// <returns></returns>
        public QIMsg verifyExpectedPacketWithResponsePatternAndUpdateItest(QITestResult itest, List<QIMsg> phase, MsgType RequestMsgType, MsgDecodedEnum msgdecode, double expectedValue, MsgType expectedResponse, bool isfail = false, bool isSubMsgDescReq = true, string temproraryExpectedPacketDesc = "", string temporaryResponseDesc = "")
        {
            // Returned to the caller, so null means either that the request packet was missing or
            // that no response followed it; the test result tells the two cases apart.
            QIMsg MsgModeCap = null;
            QIMsg msg;
            // A non-empty override replaces the enum description of the request type in every
            // message this method writes.
            var MsgDesc = (temproraryExpectedPacketDesc != "") ? temproraryExpectedPacketDesc : EnumHelper.GetEnumDescription(RequestMsgType, true);
            var ResponseMsgDesc = (temporaryResponseDesc != "") ? temporaryResponseDesc : EnumHelper.GetEnumDescription(expectedResponse, true);

            // Fallback suffix used when the request itself is not found. For example, field X with
            // expected value 3 gives "[X= 3]"; with isSubMsgDescReq false it is just " packet".
            var ExtraDesc = isSubMsgDescReq ? "[" + msgdecode.ToString() + "= " + expectedValue.ToString() + "]" : " packet";
            // The request is looked up in the phase by its type and by the expected value of
            // msgdecode; the assignment keeps the match for the response lookup below.
            if ((msg = GetExpectedQIMessage(phase, RequestMsgType, msgdecode, expectedValue)) != null)
            {
                // Once the packet exists, the bracketed value is replaced by the element
                // description taken from the packet itself.
                ExtraDesc = isSubMsgDescReq ? "-" + msg.iMsgElements.GetMsgElement(msgdecode).ElementDes : " packet";

                // The response is searched for relative to the request packet that was found,
                // keyed on the same decoded field.
                if ((MsgModeCap = GetQImessageResponse(phase, msg, msgdecode)) != null)
                {
                    // When a packet description override was given, temporaryResponseDesc is used;
                    // otherwise the text names the type of the response actually observed, not the
                    // expected one.
                    ResponseMsgDesc = (temproraryExpectedPacketDesc != "" ? temporaryResponseDesc : EnumHelper.GetEnumDescription(MsgModeCap.msgType, true));
                    // Any response of a different type than expectedResponse is FAIL, whatever
                    // isfail says; isfail only matters when something is missing.
                    itest.UpdateTestResult(expectedResponse == MsgModeCap.msgType ? TestResult.PASS : TestResult.FAIL);
                    UpdateTestResultswithMapping(itest, MsgModeCap, ResponseMsgDesc + " response was observed for " + MsgDesc + ExtraDesc);
                }
                else
                {
                    // A missing response gives FAIL only when isfail is set, otherwise NA, and the
                    // result is mapped to the request packet.
                    itest.UpdateTestResult(isfail ? TestResult.FAIL : TestResult.NA);
                    UpdateTestResultswithMapping(itest, msg, "Expected " + ResponseMsgDesc + " response not observed for " + MsgDesc + ExtraDesc);
                }
            }
            else
            {
                itest.UpdateTestResult(isfail ? TestResult.FAIL : TestResult.NA);
                // Nothing was found to map the result to, so only the description is set.
                itest.UpdateTestDesc(MsgDesc + ExtraDesc + " was not observed");
            }

            // The response packet is returned, not the request.
            return MsgModeCap;
        }
        /// <summary>
        /// Description: Updates iTestResult by Field values in QiMsg
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="expectedMsg"></param>
        /// <param name="msgdecode"></param>
        /// <param name="expectedValue"></param>
        /// <param name="isfail"></param>
        /// <returns></returns>
        public QIMsg verifyPacketExpectedFieldWithUpdateItest(QITestResult itest, QIMsg expectedMsg, MsgDecodedEnum msgdecode, double expectedValue, ComparisonType comparisonTypeValue = ComparisonType.EqualTo, bool isfail = false, string temproraryPacketDesc = "", string Limit = "", bool isParamVal = false)
        {
            // Stays null when the field does not match or when an exception is caught below.
            QIMsg validatedmsg = null;

            try
            {

                // The single packet is wrapped in a one-element list so the list-based lookup can
                // be reused; the search cannot match any other packet.
                var phase = new List<QIMsg>();
                phase.Add(expectedMsg);

                // EqualTo uses the plain value overload; any other comparison type is passed to
                // the overload that takes it.
                if (comparisonTypeValue == ComparisonType.EqualTo)
                    validatedmsg = GetExpectedQIMessage(phase, expectedMsg.msgType, msgdecode, expectedValue);
                else
                    validatedmsg = GetExpectedQIMessage(phase, expectedMsg.msgType, msgdecode, comparisonTypeValue, expectedValue);

                var MsgDesc = temproraryPacketDesc != "" ? temproraryPacketDesc : EnumHelper.GetEnumDescription(expectedMsg.msgType, true);

                // An empty limit stays empty; otherwise it is prefixed, e.g. "5" becomes ",
                // Limit5".
                Limit = Limit == "" ? Limit : ", Limit" + Limit;
                if (validatedmsg != null)
                {
                    // isParamVal chooses whether the reported value is the element's ParamValue or
                    // its DecodedVal.
                    var tempExpecteddecode = isParamVal ? validatedmsg.iMsgElements.GetMsgElement(msgdecode).ParamValue : validatedmsg.iMsgElements.GetMsgElement(msgdecode).DecodedVal;
                    itest.UpdateTestResult(TestResult.PASS);
                    itest.UpdateTestDesc($"{msgdecode.ToString()} in {MsgDesc} packet is set to {tempExpecteddecode} {Limit}");
                }
                else
                {
                    itest.UpdateTestResult(isfail ? TestResult.FAIL : TestResult.NA);
                    itest.UpdateTestDesc($"{msgdecode.ToString()} in {MsgDesc} packet is not set to {expectedValue}");
                }

                // Maps to the matching packet, or to the examined packet when it did not match, so
                // the result is always linked to that one packet.
                UpdateTestResultswithMapping(itest, (validatedmsg ?? expectedMsg), "");
            }
            catch (Exception ex)
            {
                // Only the message is logged; the result already set on itest is kept and null is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            return validatedmsg;
        }


        /// <summary>
        /// Descriprion: updates CAL OP status result in the given mpp phase Full
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="MPP_PtPhase_Delt_Ploss_calib"></param>
        /// <param name="operationValue"></param>
        /// <param name="takeLast"></param>
        public void verifyCAL_OP_RSP_Status(QITestResult itest, List<QIMsg> MPP_PtPhase_Delt_Ploss_calib, byte operationValue, bool takeLast = false)
        {
            // The CAL_OP request whose Operation field equals operationValue; stays null if none
            // exists.
            QIMsg CalOpRsp = null;
            // With takeLast, packets that lack an Operation element are skipped by the null check
            // before DecodedVal is read, so they do not throw.
            if (takeLast)
                CalOpRsp = MPP_PtPhase_Delt_Ploss_calib.FindLast(x => x.msgType == MsgType.CAL_OP && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Operation) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Operation).DecodedVal == operationValue);
            else
                CalOpRsp = GetExpectedLastQIMessage(MPP_PtPhase_Delt_Ploss_calib, MsgType.CAL_OP, MsgDecodedEnum.Operation, operationValue);

            if (CalOpRsp != null)
            {
                QIMsg MsgCalResp;
                // The CAL_OP_RSP is looked up relative to the request, keyed on the Result field.
                if ((MsgCalResp = GetQImessageResponse(MPP_PtPhase_Delt_Ploss_calib, CalOpRsp, MsgDecodedEnum.Result)) == null)
                    UpdateTestResultDescWithMapping(itest, TestResult.FAIL, $"PTx-DUT failed to send CAL_OP_RSP for {CalOpRsp.msgType}", CalOpRsp);
                else
                {
                    // The Status element is read without a null check, so a response without one
                    // throws here.
                    var status = MsgCalResp.iMsgElements.GetMsgElement(MsgDecodedEnum.Status).DecodedVal;
                    // Only status 0 (ACCEPTED, as the text says) passes; every non-zero status is
                    // FAIL with the same timestamp in the description.
                    if (status == 0)
                        UpdateTestResultDescWithMapping(itest, TestResult.PASS, $"PTx-DUT sent CAL_OP_RSP[Status = ACCEPTED(0)] at " + StaticHelpers.FormatTime(MsgCalResp.dStartTime, Units.Unit_Sec), MsgCalResp);
                    else
                        UpdateTestResultDescWithMapping(itest, TestResult.FAIL, $"PTx-DUT failed to send CAL_OP_RSP[Status = ACCEPTED(0)] at " + StaticHelpers.FormatTime(MsgCalResp.dStartTime, Units.Unit_Sec), MsgCalResp);
                }
            }
            else
                UpdateTestResultDescWithOutMapping(itest, TestResult.NA, "Power transfer phase not found with Complete DPLOSS calibration ");
        }

        /// <summary>
        /// Desription : Verifies that the PTx re-negotiates to operate at ‘Highest available’ power: 
        /// Verified variable P_TX_IN_MAX in the PTX_STATIC packet matches the ‘Expected Value’ 
        /// after confirming renegotiation sequence
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="qimsgs"></param>
        public QIMsg VerifyPTxinitiatedRenegotiationPower(QITestResult itest, List<QIMsg> qimsgs, int startIndex = 0, int expectedValue = 0
            , ComparisonType comparsionTypeValue = ComparisonType.EqualTo, bool isFail = true, string tempDescr = "")
        {
            // The PTX_STATIC packet that was examined, or null if the sequence was incomplete or
            // an exception was caught.
            QIMsg msg = null;
            string desc;

            try
            {
                // A start index of zero or less means "from the first message". An empty list
                // makes FirstOrDefault return null, and the resulting exception is caught, so
                // itest is left untouched.
                if (startIndex <= 0)
                    startIndex = qimsgs.FirstOrDefault().iMsgInd;

                // Takes the latest NEG_REQ strictly after startIndex, so a request exactly at
                // startIndex is not counted.
                var renego = qimsgs.FindLast(x => x.iMsgInd > startIndex && x.msgType == MsgType.NEG_REQ);

                // One description serves all three failure branches; e.g. tempDescr "X" gives
                // "Renegotiation sequence was not observed, after X".
                desc = $"Renegotiation sequence was not observed" + (tempDescr != "" ? $", after {tempDescr}" : ""); ;

                if (renego != null)
                {
                    // Walks back from the renegotiation to the latest DSR_REQ before it whose
                    // Resource field is 51; packets without that element are skipped.
                    var DSR_poll = qimsgs.FindLast(x => x.iMsgInd < renego.iMsgInd && x.msgType == MsgType.DSR_REQ && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Resource) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Resource).DecodedVal == 51);
                    if (DSR_poll != null)
                    {
                        // The first PTX_STATIC after the DSR poll is taken, with no upper bound,
                        // and its P_TX_IN_MAX field is checked by
                        // verifyPacketExpectedFieldWithUpdateItest.
                        msg = qimsgs.Find(x => x.iMsgInd > DSR_poll.iMsgInd && x.msgType == MsgType.PTX_STATIC);
                        if (msg != null)
                            verifyPacketExpectedFieldWithUpdateItest(itest, msg, MsgDecodedEnum.P_TX_IN_MAX, expectedValue, comparsionTypeValue, isFail);
                        else
                        {
                            // A missing PTX_STATIC is FAIL by default, because isFail defaults to
                            // true.
                            itest.UpdateTestResult(isFail ? TestResult.FAIL : TestResult.NA);
                            itest.UpdateTestDesc(desc);
                        }
                    }
                    else
                    {
                        // A missing DSR poll is always NA, whatever isFail is.
                        itest.UpdateTestResult(TestResult.NA);
                        itest.UpdateTestDesc(desc);
                    }
                }
                else
                {
                    // No renegotiation after startIndex is also always NA.
                    itest.UpdateTestResult(TestResult.NA);
                    itest.UpdateTestDesc(desc);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            return msg;
        }

        /// <summary>
        /// Description: Verifies that the PTx calibrates and verifies established total power loss.
        /// Verified [1] AssersionMsg DPLOSS_STATUS is encountered in the log after start index and before stop index
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="startIndex"></param>
        /// <param name="stopIndex"></param>
        /// <param name="assersionMsgs"></param>
        /// <param name="isfail"></param>
        /// <param name="isUpdateItestForPass"></param>
        /// <returns></returns>
        public AssersionMsg DPLossCalibrationCompleted(QITestResult itest, int startIndex, int stopIndex, List<AssersionMsg> assersionMsgs, bool isfail = false, bool isUpdateItestForPass = false)
        {
            // Returned as found, or null when none lies in the window or an exception was caught.
            AssersionMsg assersionMsg = null;
            try
            {
                // Takes the first FOD_DPLOSS_ACCY assertion strictly between startIndex and
                // stopIndex in which any element has ParamValue 2.
                assersionMsg = assersionMsgs.Find(x => x.iMsgInd > startIndex && x.msgType == MsgType.FOD_DPLOSS_ACCY && x.assertionMsgElements.Find(y => y.ParamValue == 2) != null && x.iMsgInd < stopIndex);
                if (assersionMsg != null)
                {
                    // On success itest is only touched when isUpdateItestForPass is set; otherwise
                    // the caller decides using the returned assertion.
                    if (isUpdateItestForPass)
                    {
                        itest.UpdateTestResult(TestResult.PASS);
                        itest.UpdateTestDesc($"DP Loss Status found");
                    }
                }
                else
                {
                    // Absence gives FAIL only with isfail, otherwise NA.
                    itest.UpdateTestResult(isfail ? TestResult.FAIL : TestResult.NA);
                    itest.UpdateTestDesc($"DP Loss Status not found");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            return assersionMsg;
        }


        /// <summary>
        /// Description: Checks if shutdown after power signal ignore offset has been applied
        /// with the power in below the expected limit set
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="assersions"></param>
        /// <param name="qimsgs"></param>
        /// <param name="expectedOffsetValue"></param>
        /// <param name="startIndex"></param>
        /// <param name="shutDownExpected"></param>
        public void verifyShutDownAfterOffset(QITestResult itest, List<AssersionMsg> assersions, List<QIMsg> qimsgs, int expectedOffsetValue, double startIndex = 0
            , bool shutDownExpected = false)
        {

            try
            {
                // A non-positive start falls back to the first packet's iMsgInd. The value is then
                // compared with assertion dStartTime below.
                startIndex = startIndex > 0 ? startIndex : qimsgs.FirstOrDefault().iMsgInd;

                // The latest Test_Stop assertion closes the search window; without one, the last
                // packet's stop time is used instead.
                var testStop = assersions.FindLast(x => x.testStatus == TestStatus.Test_Stop);
                // Collects MPP_FOD assertions that start after startIndex and end before that
                // closing time.
                var MppFod = assersions.FindAll(x => x.dStartTime > startIndex && x.msgType == MsgType.MPP_FOD && x.dStopTime < (testStop?.dStopTime ?? qimsgs.LastOrDefault().dStopTime));
                if (MppFod?.Count > 0)
                {
                    // Looks for the first End_Power_Transfer after the first MPP_FOD assertion's
                    // index that starts no later than the test stop, or the last packet's start.
                    var shutDown = qimsgs.Find(x => x.iMsgInd > MppFod.FirstOrDefault().iMsgInd && x.msgType == MsgType.End_Power_Transfer && x.dStartTime <= (testStop?.dStartTime ?? qimsgs.LastOrDefault().dStartTime));
                    var desc = (shutDown != null) ? $"PTx removed the power signal." : $"PTx does not remove the power signal after applying the offset";
                    // PASS when what was seen matches shutDownExpected. For example, with
                    // shutDownExpected false, no End_Power_Transfer gives PASS and one found gives
                    // FAIL.
                    itest.UpdateTestResult((shutDownExpected && shutDown != null) || (!shutDownExpected && shutDown == null) ? TestResult.PASS : TestResult.FAIL);
                    // The result is mapped only when an End_Power_Transfer packet exists to link
                    // it to.
                    if (shutDown == null)
                        itest.UpdateTestDesc($"{desc}");
                    else
                        UpdateTestResultswithMapping(itest, shutDown, desc);
                }
                else
                {
                    // No MPP_FOD assertion in the window means the offset condition never
                    // occurred, so the result is NA.
                    itest.UpdateTestDesc($"PLA_2 Received power PPR,est = PPR {expectedOffsetValue}mW is not found, verify setup and rerun");
                    itest.UpdateTestResult(TestResult.NA);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }


        /// <summary>
        /// Description: marks the power mode as supported when set in the MODE_CAP packet and adds it to the parent power mode
        /// </summary>
        /// <param name="powerModes"></param>
        /// <param name="ParentPowerMode"></param>

        public void ValidateModeCAPPacketModeSupported(QIMsg ModeCAPpkt, PowerModeElement powerModes, PowerMode ParentPowerMode)
        {
            // A Mode field value of 1 marks the mode as supported; any other value leaves
            // IsSupported as it was, without resetting it to false.
            if (ModeCAPpkt.iMsgElements.GetMsgElement(powerModes.Mode).DecodedVal == 1)
                powerModes.IsSupported = true;

            // The element is added whether or not it is supported; calling this twice with the
            // same element adds it twice.
            ParentPowerMode.PowerModes.Add(powerModes);
        }
        /// <summary>
        /// Looks at each supported mode of the parent and reads that mode's ModePower field from
        /// the MODE_XCAP packet. Every mode whose power reaches expectedPower calls
        /// Updatetestresult(true) on the parent. For example, with expectedPower 15 and supported
        /// modes offering 10 and 20, one call is made. Unsupported modes are never read.
        /// </summary>
        public bool ValidateModeXCAPPacketPowerModeSupported(QIMsg ModeXCAPPkt, PowerMode tempPowerMode, double expectedPower)
        {
            bool isavailablepower = false;
            foreach (PowerModeElement PowerModeElement in tempPowerMode.PowerModes)
            {
                if (PowerModeElement.IsSupported)
                {
                    // Throws if the packet lacks the ModePower element of a supported mode;
                    // nothing here catches it.
                    var availablePower = ModeXCAPPkt.iMsgElements.GetMsgElement(PowerModeElement.ModePower).DecodedVal;
                    if (availablePower >= expectedPower)
                    {
                        tempPowerMode.Updatetestresult(true);
                    }
                }
            }
            return isavailablepower;
        }


        /// <summary>
        /// Description: Gets the last temperature info assertion before the test stop
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public AssersionMsg GetTempinfoassertion(QIvalidationhelper QiPktData)
        {
            // Uses the first Test_Stop assertion (Find), whereas verifyShutDownAfterOffset uses
            // the last one.
            var testStop = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Test_Stop);
            AssersionMsg TempInfoAssertion = null;
            int stopIndex = -1;
            if (testStop != null)
            {
                // Repeats the same Find, so it yields the index of testStop.
                stopIndex = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Test_Stop).iMsgInd;
            }
            else
            {
                // Without a Test_Stop, the last packet bounds the search; an empty packet list
                // makes Last() throw, and nothing here catches it.
                stopIndex = QiPktData.qIMsgs.Last().iMsgInd;
            }

            // Latest MPP_Temperature_Info strictly before the stop index, or null if there is
            // none.
            return TempInfoAssertion = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd < stopIndex && x.msgType == MsgType.MPP_Temperature_Info);
        }

        /// <summary>
        /// Description updates itest result based on FoTemp assertion msnt
        /// </summary>
        /// <param name="tempInfo"></param>
        /// <param name="itest1"></param>
        /// <param name="ExecutionStart"></param>
        /// <param name="MaxTempLimit"></param>
        /// <param name="m_MeasurementObj"></param>
        public void CheckTempInfoAssertion(AssersionMsg tempInfo, QITestResult itest1, AssersionMsg ExecutionStart, double MaxTempLimit, List<Measurement> m_MeasurementObj = null)
        {
            if (tempInfo != null)
            {
                // Read once and used by every State branch and by the measurement recorded at the
                // end.
                var tFo = tempInfo.assertionMsgElements.GetMsgElement(MsgDecodedEnum.Node_TFO).DecodedVal;
                var State = tempInfo.assertionMsgElements.GetMsgElement(MsgDecodedEnum.State).DecodedVal;
                // State selects both the result and the time window given to the mapping; only
                // state 4, and state 5 above the limit, give FAIL.
                if (State == 0)//“Measurement success”
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    // The mapped window runs from execution start to the end of the assertion.
                    UpdateTestResultswithMapping(itest1, tempInfo.GlobalPktIndex, ExecutionStart.dStartTime, tempInfo.dStopTime,
                    $"Measured T_FO {tFo}°C does not exceeds the maximum temperature limit [{MaxTempLimit}°C]");
                }
                else if (tempInfo.assertionMsgElements.GetMsgElement(MsgDecodedEnum.State).DecodedVal == 2)
                {
                    // Window of 300 s (the 5 minute period in the text). If it would start before
                    // execution start, it shrinks to the assertion start: e.g. start 250 with
                    // execution start 100 gives -50 < 100, so 250 is used. If ExecutionStart is
                    // null, the comparison is false and -50 is kept.
                    var TestConditionStart = tempInfo.dStartTime - 300;
                    if (TestConditionStart < ExecutionStart?.dStartTime)
                        TestConditionStart = tempInfo.dStartTime;
                    itest1.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(itest1, tempInfo.GlobalPktIndex, TestConditionStart, tempInfo.dStopTime,
                    $"Test Condition :TFO stabilises to ±1 °C from the average in a 5 minute period is satisfied\n" +
                    $"Measured TFO is {tFo}°C");
                }
                else if (tempInfo.assertionMsgElements.GetMsgElement(MsgDecodedEnum.State).DecodedVal == 3)
                {
                    // Same rule with a 600 s (10 minute) window; the limit shown is 80% of
                    // MaxTempLimit, e.g. 50 becomes 40.
                    var TestConditionStart = tempInfo.dStartTime - (600);
                    if (TestConditionStart < ExecutionStart?.dStartTime)
                        TestConditionStart = tempInfo.dStartTime;
                    itest1.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(itest1, tempInfo.GlobalPktIndex, TestConditionStart, tempInfo.dStopTime,
                    $"Test Condition :TFO < 80% of the RFO's temperature limit after 10 minutes have elapsed is satisfied\n" +
                    $"Measured TFO is {tFo}°C, RFO's temperature limit [<{MaxTempLimit * 0.8}°C]");
                }
                else if (tempInfo.assertionMsgElements.GetMsgElement(MsgDecodedEnum.State).DecodedVal == 4)
                {
                    // State 4 reports a temperature above the limit and is the only state that
                    // always fails.
                    itest1.UpdateTestResult(TestResult.FAIL);
                    UpdateTestResultswithMapping(itest1, tempInfo.GlobalPktIndex, ExecutionStart.dStartTime, tempInfo.dStopTime,
                   $"Measured temperature {tFo}°C exceeds maximum temperature limit [{MaxTempLimit}°C]");
                }
                else if (tempInfo.assertionMsgElements.GetMsgElement(MsgDecodedEnum.State).DecodedVal == 1)
                {
                    // State 1 means the read failed; NA, mapped over the last 3 s before the
                    // assertion.
                    itest1.UpdateTestResult(TestResult.NA);
                    UpdateTestResultswithMapping(itest1, tempInfo.GlobalPktIndex, tempInfo.dStartTime - 3, tempInfo.dStopTime, $"Failed to read the temperature data");
                }
                else if (tempInfo.assertionMsgElements.GetMsgElement(MsgDecodedEnum.State).DecodedVal == 5)
                {
                    // Power was removed, so the last reading decides: only a value strictly above
                    // the limit fails, e.g. limit 45 with tFo 45 passes.
                    itest1.UpdateTestResult(tFo > MaxTempLimit ? TestResult.FAIL : TestResult.PASS);
                    UpdateTestResultswithMapping(itest1, tempInfo.GlobalPktIndex, tempInfo.dStartTime - 3, tempInfo.dStopTime,
                        $"Test case terminated due to power signal removal.\n" +
                        $"Measured temperature during shutdown is {tFo}°C, Limit [{MaxTempLimit}°C]");

                }
                else
                {
                    // An unknown state is NA, but the measurement below is still recorded.
                    itest1.UpdateTestResult(TestResult.NA);
                    itest1.UpdateTestDesc("Unable to measure temperature data, verify setup and re-run");
                }
                // The measurement is timestamped with the execution start, not the assertion time;
                // the double is passed as a string and parsed back in UpdateMeasurementObj_MPP.
                m_MeasurementObj?.Add(UpdateMeasurementObj_MPP(MeasurmentType.TempFO, ExecutionStart.dStartTime.ToString(), tFo, Measurement_Unit.Unit_Celsius, Measurement_Unit_Prefix.None));

            }
            else
            {
                itest1.UpdateTestResult(TestResult.NA);
                itest1.UpdateTestDesc("Unable to measure temperature data, verify setup and re-run");
            }
        }

        /// <summary>
        /// Updates iMeasurementObj for MPP json storage
        /// </summary>
        /// <param name="mType"></param>
        /// <param name="tStamp"></param>
        /// <param name="val"></param>
        /// <param name="bUnit"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public static Measurement UpdateMeasurementObj_MPP(MeasurmentType mType, string tStamp = "", double val = 0, Measurement_Unit bUnit = Measurement_Unit.None, Measurement_Unit_Prefix prefix = Measurement_Unit_Prefix.None)
        {
            // Always returned, even when an exception leaves some fields unset.
            Measurement measurement = new Measurement();
            try
            {
                measurement.MeasurementName = EnumHelper.GetEnumDescription(mType, true);
                // tStamp holds seconds since the test start, e.g. "12.5" gives
                // CommonHelper.TestStartTime plus 12.5 s in RFC3339Format. A non-numeric string
                // throws, the exception is logged, and TimeStamp stays unset.
                if (tStamp != "")
                {
                    var timeStamp1 = TimeSpan.FromSeconds(Convert.ToDouble(tStamp));
                    var endTime = CommonHelper.TestStartTime.AddSeconds(timeStamp1.TotalSeconds);
                    measurement.TimeStamp = endTime.ToString(CommonHelper.RFC3339Format);
                }
                else
                    measurement.TimeStamp = CommonHelper.TestStartTime.ToString(CommonHelper.RFC3339Format);
                measurement.Value = val;
                // Units and prefixes are stored as their enum member names.
                measurement.BaseUnit = bUnit.ToString();
                measurement.Prefix = prefix.ToString();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BrivatraDebug, $"{nameof(MPP_Helper)} : UpdateMeasurementObj_MPP() : ", ex);
            }
            return measurement;
        }
        /// <summary>
        /// Verifies the expected packet sequences across the consecutive phases
        /// </summary>
        /// <param name="qIphases"></param>
        /// <param name="testobj"></param>
        public bool VerifyMPP_Fullmode(List<QIPhaseControl> qIphases, QITestResult testobj)
        {
            // Stays true only if all six phases are found and every comparison passes; each
            // failure returns false at once.
            bool result = true;
            // An empty phase list is NA, not FAIL.
            if (qIphases.Count > 0)
            {
                // The chain starts at the first BPP phase; each later phase is searched after the
                // index of the phase before it.
                var phase = GetExpectedQIphase(qIphases, Phase_Type.BPP_128kHz_phase);
                if (phase != null)
                {
                    List<QIMsg> seq = new List<QIMsg>();
                    // Fills seq with the expected ID/CFG packet order for comparison.
                    Get_128_360kHzIDCFG_PhaseSequence(seq);
                    // A true result from the comparison is treated as the sequence not being
                    // found.
                    var PhaseSequence = CompareExpectedMessageSequnceList(seq, phase.qIMsgs);
                    if (PhaseSequence)
                    {
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc($"Expected packet sequence was not found in {phase.PhaseType}, Verify setup and Rerun");
                        return result = false;
                    }
                    // The negotiation phase must come after the BPP phase just checked.
                    var Neg_phase = GetExpectedQIphase(qIphases, Phase_Type.NEG_128kHz_phase, phase.index);
                    if (Neg_phase != null)
                    {
                        // This sequence builder returns through an out parameter, unlike the
                        // ID/CFG builder, which fills a list it is given.
                        Get_128kHzNegPhasesequence(out seq);
                        PhaseSequence = CompareExpectedMessageSequnceList(seq, Neg_phase.qIMsgs);
                        if (PhaseSequence)
                        {
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc($"Expected packet sequence was not found in {Neg_phase.PhaseType}, Verify setup and Rerun");
                            return result = false;
                        }
                        // The power transfer phase must follow the negotiation phase.
                        var PT_phase = GetExpectedQIphase(qIphases, Phase_Type.PT_128kHz_phase, Neg_phase.index);
                        if (PT_phase != null)
                        {
                            seq = Get_128kHzPTPhaseSequence();
                            PhaseSequence = CompareExpectedMessageSequnceList(seq, PT_phase.qIMsgs);
                            if (PhaseSequence)
                            {
                                testobj.UpdateTestResult(TestResult.NA);
                                testobj.UpdateTestDesc($"Expected packet sequence was not found in {PT_phase.PhaseType}, Verify setup and Rerun");
                                return result = false;
                            }
                            // A second BPP phase after the first power transfer starts the second
                            // cycle, which is checked with the same ID/CFG sequence.
                            var altPhase = GetExpectedQIphase(qIphases, Phase_Type.BPP_128kHz_phase, PT_phase.index);
                            if (altPhase != null)
                            {
                                seq = new List<QIMsg>();
                                Get_128_360kHzIDCFG_PhaseSequence(seq);
                                PhaseSequence = CompareExpectedMessageSequnceList(seq, altPhase.qIMsgs);
                                if (PhaseSequence)
                                {
                                    testobj.UpdateTestResult(TestResult.NA);
                                    testobj.UpdateTestDesc($"Expected packet sequence was not found in {altPhase.PhaseType}, Verify setup and Rerun");
                                    return result = false;
                                }
                                // Found with the same phase type as the first negotiation, but
                                // compared with the 360 kHz negotiation sequence.
                                var Neg360_phase = GetExpectedQIphase(qIphases, Phase_Type.NEG_128kHz_phase, altPhase.index);
                                if (Neg360_phase != null)
                                {
                                    Get_360kHzNegPhasesequence(out seq);
                                    PhaseSequence = CompareExpectedMessageSequnceList(seq, Neg360_phase.qIMsgs);
                                    if (PhaseSequence)
                                    {
                                        testobj.UpdateTestResult(TestResult.NA);
                                        testobj.UpdateTestDesc($"Expected packet sequence was not found in {Neg360_phase.PhaseType}, Verify setup and Rerun");
                                        return result = false;
                                    }
                                    // The final power transfer phase only has to exist; its
                                    // packets are not compared.
                                    var PTphase_360kHz = GetExpectedQIphase(qIphases, Phase_Type.PT_128kHz_phase, Neg360_phase.index);
                                    if (PTphase_360kHz == null)
                                    {
                                        testobj.UpdateTestResult(TestResult.NA);
                                        testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun");
                                        return result = false;
                                    }
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.NA);
                                    testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun");
                                    return result = false;
                                }
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.NA);
                                testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun");
                                return result = false;
                            }

                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun");
                            return result = false;
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun");
                        return result = false;
                    }


                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun");
                    return result = false;
                }
            }
            else
            {
                testobj.UpdateTestResult(TestResult.NA);
                testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun");
                return result = false;
            }
            // Reached only after all checks pass; testobj is not updated on success, so the caller
            // sets the PASS.
            return result;
        }

        /// <summary>
        /// Gets Vrect max between two packets
        /// </summary>
        /// <param name="maxVal"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="mssg"></param>
        /// <param name="mssgs"></param>
        public void measureVrectMaxBetweenPackets(ref double maxVal, ref double start, ref double end, ref QIMsg mssg, List<QIMsg> mssgs)
        {
            // Each pair of neighbouring packets defines a gap from the stop of one to the start of
            // the next, and the average of channel 2 over that gap is read.
            for (int index = 0; index < mssgs.Count; index++)
            {
                // The last packet has no successor, so fewer than two packets leave every ref
                // argument unchanged.
                if ((index + 1) < mssgs.Count)
                {
                    double start_time = mssgs[index].dStopTime;
                    double end_time = mssgs[index + 1].dStartTime;
                    double vmax, vavg, vmin, dt;
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(2, start_time, (end_time - start_time), out vmax, out vavg, out vmin, out dt);
                    // Strict comparison keeps the earliest gap on ties, and the caller's starting
                    // maxVal acts as a floor: with 0 passed in, gaps that average 0 or less never
                    // update anything.
                    if (vavg > maxVal)
                    {
                        maxVal = vavg;
                        start = start_time;
                        end = end_time;
                        // The recorded packet is the one before the chosen gap.
                        mssg = mssgs[index];
                    }
                }
            }
        }

    }
}
