/*
 * Grades a Qi negotiation phase from its captured message list and records the verdict, a
 * description and a packet index with timing on the QITestResult passed in. The validators first
 * scan qIPhase.qIMsgs for a request: an FOD status, a given message type, or the first
 * Specific_Request with a chosen root. Where they need a reply they ask GetQImessageResponse with
 * ECHO15, then set PASS, FAIL or Info. The Get...Msgs methods build a request-then-response list
 * of the shape that ValidateNegotiationresponsetime reads by position. The other checks measure
 * gaps between consecutive packets, compare guaranteed power with the transmitter's advertised
 * power, and look for a run of control error values between two load assertions.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Security.Cryptography;


namespace QiDataModelTPR
{
    public partial class QI_Helper
    {

        /// <summary>
        /// Finds an FOD_Status request, takes its reply and checks the reply type against
        /// expectedresps. Messages without both the Mode and the Reference Quality Factor element
        /// are never treated as requests. A null qIPhase leaves testobj untouched.
        /// </summary>
        public bool ValidateFODStatus(QIPhaseControl qIPhase, QITestResult testobj, List<MsgType> expectedresps,bool isnoResponsePASS, int imode = -1, int irefQualityFactor = -1, int icount = 0)
        {
            bool bretVal = false;

            // Counts matching requests that were skipped, so that icount = n selects the (n+1)th
            // match that has a following message.
            int iCounter = 0;
            //input parameter
            if (qIPhase != null)
            {
                QIMsg Responsemsg = null;
                QIMsg requestmsg = null;
                for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
                {
                    if (qIPhase.qIMsgs[i].msgType == MsgType.FOD_Status)
                    {
                        QIMsgElement msgElement1 = GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.FOD_Status_Mode);
                        QIMsgElement msgElement2 = GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.FOD_Status_Reference_Quality_Factor);

                        if (msgElement1 != null && msgElement2 != null)
                        {
                            // Filtering applies only when both values are given. If either one is
                            // -1, the else branch takes the first qualifying FOD_Status and
                            // ignores icount.
                            if (imode != -1 && irefQualityFactor != -1)
                            {
                                if (msgElement1.ParamValue == imode && msgElement2.ParamValue == irefQualityFactor)
                                {
                                    // This is assigned on every match, including skipped ones. If
                                    // the loop ends without a break, requestmsg is the last match
                                    // and Responsemsg stays null, so the no-response branch
                                    // reports on that message.
                                    requestmsg = qIPhase.qIMsgs[i];
                                    // A match at the last index has no successor. It is neither
                                    // counted nor searched for a reply.
                                    if ((i + 1) < qIPhase.qIMsgs.Count)
                                    {
                                        // Example: with icount = 1 and matches at indexes 3 and 7,
                                        // index 3 raises iCounter to 1. Index 7 then fails this
                                        // test, so the reply for index 7 is looked up.
                                        if (iCounter < icount)
                                        {
                                            iCounter++;
                                        }
                                        else
                                        {
                                            Responsemsg = GetQImessageResponse(qIPhase.qIMsgs, qIPhase.qIMsgs[i], MsgDecodedEnum.ECHO15);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {

                                requestmsg = qIPhase.qIMsgs[i];
                                Responsemsg = GetQImessageResponse(qIPhase.qIMsgs, requestmsg, MsgDecodedEnum.ECHO15);
                                break;

                            }
                        }
                    }

                }
                if (requestmsg != null)
                {
                    if (Responsemsg != null)
                    {
                        // Once a reply exists, the result points at the reply packet, whether or
                        // not its type was expected.
                        CommonHelper.Map_TestResult_Index_Timing(testobj, Responsemsg.GlobalPktIndex, Responsemsg.dStartTime, Responsemsg.dStopTime);
                        if (expectedresps.Contains(Responsemsg.msgType))
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc($"Received expected message, Sent message : {requestmsg.msgType.ToString()} at {StaticHelpers.FormatTime(requestmsg.dStartTime)}, received message : {Responsemsg.msgType.ToString()}");
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc($"Received un-expected message for {requestmsg.msgType.ToString()} at {StaticHelpers.FormatTime(requestmsg.dStartTime)}, received response is {Responsemsg.msgType.ToString()} not matches with Expected Response as per spec: {string.Join($" or ", expectedresps)}");
                        }
                    }
                    else
                    {
                        // This PASS sets no description and maps no packet timing. Only the FAIL
                        // path points the result at the request.
                        if (isnoResponsePASS)
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            CommonHelper.Map_TestResult_Index_Timing(testobj, requestmsg.GlobalPktIndex, requestmsg.dStartTime, requestmsg.dStopTime);
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc($"BSUT could not sent the response for {requestmsg.msgType.ToString()} message at {StaticHelpers.FormatTime(requestmsg.dStartTime)}");
                        }
                    }
                }
                else
                {
                    // The plain text is used only when no filter was asked for. If one or both
                    // values were given, the text prints both, so a -1 can appear.
                    if (imode == -1 && irefQualityFactor == -1)
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc($"Tester could not initiate FOD packet");
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc($"Tester could not initiate FOD message with {imode} Reference Quality factor is: {irefQualityFactor}");
                    }
                }

            }

            // bretVal is never changed, so the method returns false on every path and the verdict
            // lives only in testobj.
            return bretVal;
        }


        /// <summary>
        /// Single-type variant: it takes the first FOD_Status with no element filtering and no
        /// icount. A wrong reply or a missing reply is downgraded to Info instead of FAIL, and no
        /// packet timing is mapped.
        /// </summary>
        public bool ValidateFODStatus(QIPhaseControl qIPhase, QITestResult testobj, MsgType expectedresps, bool isnoResponsePASS)
        {
            bool bretVal = false;

            int iCounter = 0;
            //input parameter
            if (qIPhase != null)
            {
                QIMsg Responsemsg = null;
                QIMsg requestmsg = null;
                // The bound stops one short of the end, so a FOD_Status in the final position
                // never counts as a request. This overload therefore reports "could not initiate"
                // for it.
                for (int i = 0; i < qIPhase.qIMsgs.Count - 1; i++)
                {
                    if (qIPhase.qIMsgs[i].msgType == MsgType.FOD_Status)
                    {

                        requestmsg = qIPhase.qIMsgs[i];
                        Responsemsg = GetQImessageResponse(qIPhase.qIMsgs, qIPhase.qIMsgs[i], MsgDecodedEnum.ECHO15);
                        break;

                    }

                }
                if (requestmsg != null)
                {
                    if (Responsemsg != null)
                    {
                        if (expectedresps == Responsemsg.msgType)
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc($"Received expected message, Sent message : {requestmsg.msgType.ToString()}, received message : {Responsemsg.msgType.ToString()}");
                        }
                        else
                        {
                            // A reply of the wrong type is reported as Info here, unlike the FAIL
                            // of the list overload.
                            testobj.UpdateTestResult(TestResult.Info);
                            // With a single MsgType, string.Join has just one value to join, so
                            // only that enum name is printed and no " or " appears.
                            testobj.UpdateTestDesc($"Received un-expected message for {requestmsg.msgType.ToString()}, received response is {Responsemsg.msgType.ToString()} not matches with Expected Response as per spec: {string.Join($" or ", expectedresps)}");
                        }

                    }
                    else
                    {
                        // Both branches write the same text; isnoResponsePASS chooses only between
                        // PASS and Info.
                        if (isnoResponsePASS)
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc($"BSUT could not sent the response for {requestmsg.msgType.ToString()} message");
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Info);
                            testobj.UpdateTestDesc($"BSUT could not sent the response for {requestmsg.msgType.ToString()} message");
                        }
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc($"Tester could not initiate FOD message ");
                }

            }

            return bretVal;
        }

        /// <summary>
        /// Reports whether a message's FOD_Status_Mode value equals imode. The message must carry
        /// that element, because its value is read without a null check.
        /// </summary>
        public bool VerifyRPP(QIMsg qIMsg, int imode)
        {
            bool bretVal = false;
            QIMsgElement msgElement1 = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FOD_Status_Mode);
            if (msgElement1.ParamValue == imode)
                bretVal = true;

            return bretVal;
        }

        /// <summary>
        /// Same selection and icount skipping as the filtered FOD check, but the request is picked
        /// by message type iRequestField. The reply must be exactly expectedresp, and every failing
        /// outcome is FAIL.
        /// </summary>
        public bool ValidateWPID(QIPhaseControl qIPhase, QITestResult testobj,MsgType expectedresp, MsgType iRequestField, int icount = 0)
        {
            bool bret = false;
            int iCounter = 0;
            //input parameter
            if (qIPhase != null)
            {
                QIMsg Responsemsg = null;
                QIMsg requestmsg = null;
                for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
                {
                    if (qIPhase.qIMsgs[i].msgType == iRequestField)
                    {
                        requestmsg = qIPhase.qIMsgs[i];
                        // As in ValidateFODStatus, a match in the final position gets no reply
                        // lookup, and a loop that ends without a break leaves the last match with
                        // no response.
                        if ((i + 1) < qIPhase.qIMsgs.Count)
                        {
                            if (iCounter < icount)
                            {
                                iCounter++;
                            }
                            else
                            {
                                Responsemsg = GetQImessageResponse(qIPhase.qIMsgs, qIPhase.qIMsgs[i], MsgDecodedEnum.ECHO15);
                                break;
                            }
                        }
                    }

                }
                if (requestmsg != null)
                {
                    if (Responsemsg != null)
                    {
                        CommonHelper.Map_TestResult_Index_Timing(testobj, Responsemsg.GlobalPktIndex, Responsemsg.dStartTime, Responsemsg.dStopTime);
                        if (Responsemsg.msgType == expectedresp)
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc($"Received expected message, Sent message : {requestmsg.msgType.ToString()}, received message : {expectedresp.ToString()}");
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc($"Received un-expected message for {requestmsg.msgType.ToString()}, received response is {Responsemsg.msgType.ToString()} not matches with Expected Response as per spec: {expectedresp.ToString()}");
                        }
                    }
                    else
                    {
                        // With no reply, the result is pointed at the request packet so the
                        // missing answer can be located.
                        CommonHelper.Map_TestResult_Index_Timing(testobj, requestmsg.GlobalPktIndex, requestmsg.dStartTime, requestmsg.dStopTime);
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc($"BSUT could not sent the response for {requestmsg.msgType.ToString()} message");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    // Reached when no message of the requested type exists. A null qIPhase skips
                    // all updates and still returns false.
                    testobj.UpdateTestDesc($"Tester could not initiate General Request message with {iRequestField.ToString()}");
                }

            }
            return bret;
        }
        /// <summary>
        /// Collects Generic Request messages whose requested data object type equals iRequestField,
        /// then adds the selected request's reply if one is found. With icount = 0 the list is
        /// [request] or [request, reply]. An empty list means no match.
        /// </summary>
        public System.Collections.Generic.List<QIMsg> GetGeneralRequestmsgs(QIPhaseControl qIPhase, int iRequestField, int icount = 0)
        {
            List<QIMsg> lstqimsgs = new List<QIMsg>();
            int iCounter = 0;
            //input parameter
            if (qIPhase != null)
            {
                for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
                {
                    if (qIPhase.qIMsgs[i].msgType == MsgType.GenericRequestMsg)
                    {
                        QIMsgElement msgElement = GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.GR_RequestedDataObjectType);
                        if (msgElement != null)
                        {
                            if (msgElement.ParamValue == iRequestField)
                            {
                                // Every match is added, skipped ones included. With icount = 2 the
                                // list can be [req1, req2, req3, reply], so list[1] is a request
                                // and not the reply.
                                lstqimsgs.Add(qIPhase.qIMsgs[i]);
                                if ((i + 1) < qIPhase.qIMsgs.Count)
                                {
                                    if (iCounter < icount)
                                    {
                                        iCounter++;
                                    }
                                    else
                                    {
                                        QIMsg Responsemsg = GetQImessageResponse(qIPhase.qIMsgs, qIPhase.qIMsgs[i], MsgDecodedEnum.ECHO15);
                                        // The reply is appended only when found. A caller can tell
                                        // whether a reply exists only by counting entries.
                                        if (Responsemsg != null) lstqimsgs.Add(Responsemsg);
                                        break;
                                    }
                                }
                            }
                        }

                    }

                }
            }
            return lstqimsgs;
        }

        /// <summary>
        /// Same collection rule as GetGeneralRequestmsgs, but for Specific_Request messages. The
        /// element to compare is chosen by the caller through requestField and must equal
        /// iRequestVal.
        /// </summary>
        public List<QIMsg> GetSpecificRequestMsgs(QIPhaseControl qIPhase, MsgDecodedEnum requestField, int iRequestVal, int icount = 0)
        {
            List<QIMsg> lstqimsgs = new List<QIMsg>();
            int iCounter = 0;
            //input parameter
            if (qIPhase != null)
            {
                for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
                {
                    if (qIPhase.qIMsgs[i].msgType == MsgType.Specific_Request)
                    {
                        QIMsgElement msgElement = GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, requestField);
                        if (msgElement != null)
                        {
                            if (msgElement.ParamValue == iRequestVal)
                            {
                                lstqimsgs.Add(qIPhase.qIMsgs[i]);
                                if ((i + 1) < qIPhase.qIMsgs.Count)
                                {
                                    if (iCounter < icount)
                                    {
                                        iCounter++;
                                    }
                                    else
                                    {
                                        QIMsg Responsemsg = GetQImessageResponse(qIPhase.qIMsgs, qIPhase.qIMsgs[i], MsgDecodedEnum.ECHO15);
                                        if (Responsemsg != null) lstqimsgs.Add(Responsemsg);
                                        break;
                                    }
                                }

                            }
                        }

                    }

                }
            }
            return lstqimsgs;
        }

        /// <summary>
        /// Same collection rule, for FOD_Status messages whose Mode and Reference Quality Factor
        /// both match. There is no -1 wildcard here, so both values must be real.
        /// </summary>
        public List<QIMsg> GetFODStatustMsgs(QIPhaseControl qIPhase, int imode, int irefQualityFactor, int icount = 0)
        {
            List<QIMsg> lstqimsgs = new List<QIMsg>();
            int iCounter = 0;
            //input parameter
            if (qIPhase != null)
            {
                for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
                {
                    if (qIPhase.qIMsgs[i].msgType == MsgType.FOD_Status)
                    {
                        QIMsgElement msgElement1 = GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.FOD_Status_Mode);
                        QIMsgElement msgElement2 = GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.FOD_Status_Reference_Quality_Factor);

                        if (msgElement1 != null && msgElement2 != null)
                        {
                            if (msgElement1.ParamValue == imode && msgElement2.ParamValue == irefQualityFactor)
                            {
                                lstqimsgs.Add(qIPhase.qIMsgs[i]);
                                if ((i + 1) < qIPhase.qIMsgs.Count)
                                {
                                    if (iCounter < icount)
                                    {
                                        iCounter++;
                                    }
                                    else
                                    {
                                        QIMsg Responsemsg = GetQImessageResponse(qIPhase.qIMsgs, qIPhase.qIMsgs[i], MsgDecodedEnum.ECHO15);
                                        if (Responsemsg != null) lstqimsgs.Add(Responsemsg);
                                        break;
                                    }

                                }
                            }
                        }

                    }

                }
            }

            return lstqimsgs;
        }

        /// <summary>
        /// Reads the list positionally, as the Get...Msgs methods build it: [0] is taken as the
        /// request and [1] as the reply. Limits are compared in the same unit as dStartTime and
        /// dStopTime, with no millisecond scaling.
        /// </summary>
        public bool ValidateNegotiationresponsetime(List<QIMsg> qIMsgs,QITestResult qITestResult,double dTimeMin,double dtimemax)
        {
            bool bRetVal = false;
            if(qIMsgs.Count > 1)
            {
                // The gap runs from the request's end to the reply's start. Example: stop 1.000
                // and start 1.012 give 0.012. Math.Abs turns a reply that starts before the
                // request ends into a positive gap instead of a negative one.
                double dtimediff = Math.Abs( qIMsgs[1].dStartTime - qIMsgs[0].dStopTime);
                // The bounds are inclusive for PASS; a gap equal to dTimeMin or dtimemax passes. A
                // gap outside the window is recorded as Info, not FAIL.
                if (dtimediff < dTimeMin || dtimediff > dtimemax)
                    qITestResult.UpdateTestResult(TestResult.Info);
                else
                    qITestResult.UpdateTestResult(TestResult.PASS);
                qITestResult.UpdateTestDesc($"TPR set timing in between {qIMsgs[0].msgType.ToString()} and {qIMsgs[1].msgType.ToString()} message type is" +
                    $"{StaticHelpers.FormatTime(dtimediff)}, Limit: [{StaticHelpers.FormatTime(dTimeMin)}~{StaticHelpers.FormatTime(dtimemax)}]");
                // The mapped span covers exactly the measured gap, from the request's stop to the
                // reply's start.
                CommonHelper.Map_TestResult_Index_Timing(qITestResult, qIMsgs[0].GlobalPktIndex, qIMsgs[0].dStopTime, qIMsgs[1].dStartTime);

            }
            else if(qIMsgs.Count > 0)
            {
                // A lone message is a request with no reply, so the result points at that request.
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc($"BSUT not responded for {qIMsgs[0].msgType.ToString()}");
                CommonHelper.Map_TestResult_Index_Timing(qITestResult, qIMsgs[0].GlobalPktIndex, qIMsgs[0].dStartTime, qIMsgs[0].dStopTime);

            }
            else
            {
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc($"Tester Could not initiate message");

            }
            return bRetVal;
        }

        /// <summary>
        /// Checks the start-to-start gap of each adjacent pair. t_ms and t_tol are milliseconds,
        /// and the timestamps are compared in seconds after the 0.001 scaling. Zero or one packet
        /// passes without any check.
        /// </summary>
        public bool ValidateConsecutivePacketTiming(QITestResult testResult, List<QIMsg> qIMsgs, double t_ms = -1, double t_tol = -1)
        {
            bool bRetVal = false;


            if (qIMsgs.Count == 0)
            {
                testResult.UpdateTestResult(TestResult.PASS);
                testResult.UpdateTestDesc($"No consecutive packets are observed");
            }
            else if(qIMsgs.Count == 1)
            {
                testResult.UpdateTestResult(TestResult.PASS);
                testResult.UpdateTestDesc($"Tester sent only one {EnumHelper.GetEnumDescription(qIMsgs.First().msgType)} packet");
                CommonHelper.Map_TestResult_Index_Timing(testResult, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
            }
            else
            {
                // With two or more packets, the result is anchored at the first packet, not at the
                // pair that fails.
                CommonHelper.Map_TestResult_Index_Timing(testResult, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                for (int i = 0; i < qIMsgs.Count()-1; i++)
                {
                    double dMsgTimeDiff = qIMsgs[i + 1].dStartTime - qIMsgs[i].dStartTime;
                    // A tolerance turns the check into a window, t_ms ± t_tol. Example: t_ms = 50
                    // and t_tol = 5 give [0.045, 0.055] seconds, so a gap of 0.052 passes and
                    // 0.060 fails.
                    if (t_tol != -1)
                    {
                        double t_ms_limit_low = t_ms * 0.001;
                        double t_tol_limit = t_tol * 0.001;
                        if (dMsgTimeDiff >= (t_ms_limit_low - t_tol_limit) && dMsgTimeDiff <= (t_ms_limit_low + t_tol_limit))
                            testResult.UpdateTestResult( TestResult.PASS);
                        else
                        {
                            testResult.UpdateTestResult( TestResult.FAIL);
                            testResult.UpdateTestDesc($"diff for packet at {StaticHelpers.FormatTime(qIMsgs[i + 1].dStartTime)} and {StaticHelpers.FormatTime(qIMsgs[i].dStartTime)} is {StaticHelpers.FormatTime(dMsgTimeDiff)} Limit[{StaticHelpers.FormatTime(t_ms_limit_low - t_tol_limit)} ~ {StaticHelpers.FormatTime(t_ms_limit_low + t_tol_limit)} ]" );

                            // The first pair outside the window stops the scan, so the final
                            // verdict is PASS only if every pair was inside.
                            break;
                        }
                        // A passing pair also writes its description, so each pair checked
                        // produces a description update.
                        testResult.UpdateTestDesc($"diff for packet at {StaticHelpers.FormatTime(qIMsgs[i + 1].dStartTime)} and {StaticHelpers.FormatTime(qIMsgs[i].dStartTime)} is {StaticHelpers.FormatTime(dMsgTimeDiff)} Limit[{StaticHelpers.FormatTime(t_ms_limit_low - t_tol_limit)} ~ {StaticHelpers.FormatTime(t_ms_limit_low + t_tol_limit)} ]" );

                    }
                    else
                    {
                        // Without a tolerance, only a minimum gap is enforced. With the default
                        // t_ms = -1 the bound is -0.001 s, which any non-negative gap meets.
                        if (dMsgTimeDiff >= (t_ms * 0.001))
                            testResult.UpdateTestResult(TestResult.PASS);
                        else
                        {
                            testResult.UpdateTestResult(TestResult.FAIL);
                            // Only the limit t_ms is printed, with no measured gap. It goes
                            // through FormatTime unscaled, unlike the 0.001 scaling used in the
                            // comparison.
                            testResult.UpdateTestDesc($"diff for packet at {StaticHelpers.FormatTime(qIMsgs[i + 1].dStartTime)} and {StaticHelpers.FormatTime(qIMsgs[i].dStartTime)}is not" + StaticHelpers.FormatTime(t_ms));
                            break;
                        }
                        testResult.UpdateTestDesc($"diff for packet at {StaticHelpers.FormatTime(qIMsgs[i + 1].dStartTime)} and {StaticHelpers.FormatTime(qIMsgs[i].dStartTime)}is not" + StaticHelpers.FormatTime(t_ms));

                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Enforces only a maximum start-to-start gap between adjacent packets. minTime_ms appears
        /// only in the description text and is never compared.
        /// </summary>
        public bool ValidateConsecutivePacketTiming_UpperBound(QITestResult testResult, List<QIMsg> qIMsgs, double maxTime_ms, double minTime_ms)
        {
            bool bRetVal = false;
            if (qIMsgs == null || qIMsgs.Count == 0)
            {
                testResult.UpdateTestResult(TestResult.PASS);
                testResult.UpdateTestDesc("No consecutive packets are observed");
                // Empty or null input is the only path that returns true; every other path returns
                // false whatever the verdict.
                return true;
            }

            // There is no return here, so a single packet goes on to the code below. The loop then
            // runs zero times and the same packet is mapped a second time.
            if (qIMsgs.Count == 1)
            {
                testResult.UpdateTestResult(TestResult.PASS);
                testResult.UpdateTestDesc($"Tester sent only one {EnumHelper.GetEnumDescription(qIMsgs.First().msgType)} packet");
                CommonHelper.Map_TestResult_Index_Timing(testResult, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
            }
            // Converts the limit to seconds. Example: maxTime_ms = 100 gives 0.1, so a gap of 0.1
            // still passes and 0.1001 fails.
            double maxTime = maxTime_ms * 0.001;

            CommonHelper.Map_TestResult_Index_Timing(testResult, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);

            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                double diff = qIMsgs[i + 1].dStartTime - qIMsgs[i].dStartTime;
                if (diff <= maxTime)
                {
                    testResult.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.FAIL);
                    testResult.UpdateTestDesc($"diff for packet at {StaticHelpers.FormatTime(qIMsgs[i + 1].dStartTime)} and {StaticHelpers.FormatTime(qIMsgs[i].dStartTime)} is "
                                            + StaticHelpers.FormatTime(diff) + $" Limit[{StaticHelpers.FormatTime(minTime_ms * 0.001)} ~ {StaticHelpers.FormatTime(maxTime_ms * 0.001)} ]");
                    // Stops at the first gap over the limit, leaving FAIL as the final verdict.
                    break;
                }
                testResult.UpdateTestDesc($"diff for packet at {StaticHelpers.FormatTime(qIMsgs[i + 1].dStartTime)} and {StaticHelpers.FormatTime(qIMsgs[i].dStartTime)} is "
                                            + StaticHelpers.FormatTime(diff) + $" Limit[{StaticHelpers.FormatTime(minTime_ms * 0.001)} ~ {StaticHelpers.FormatTime(maxTime_ms * 0.001)} ]");
            }

            return bRetVal;
        }

        /// <summary>
        /// Compares Guaranteed Power from the first Specific_Request whose root decodes to 1 with a
        /// value from the first ExtendedCapabilityMsg. That value is Potential Power, or Negotiable
        /// Power when Isnegpowcheck is set. qIPhase must be non-null because its list is read
        /// directly.
        /// </summary>
        public bool ValidateGuarenteedPowerNegotiatedtoPotentialPower(QITestResult testResult, QIPhaseControl qIPhase, bool Isnegpowcheck = false)
        {
            bool bretVal = false;

            // Get Power Transmitter Capabiity
            QIMsg signalstrengthQIMsg = qIPhase.qIMsgs.Find(x => x.msgType == MsgType.ExtendedCapabilityMsg);

            // Find SRQ with root = 0001b-> General Power Data
            List<QIMsg> SRQmessages = GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.Specific_Request);
            // Stays null when no Specific_Request has the root value 1, which leads to the FAIL
            // for a missing SRQ below.
            QIMsg signalStrengthSRQQIMsg = null;
            foreach (QIMsg SRQMsg in SRQmessages)
            {
                QIMsgElement srqRootMsg = GetQIdecodedElement(SRQMsg.iMsgElements, MsgDecodedEnum.SRQ_RootSelected);
                if (srqRootMsg != null && srqRootMsg.DecodedVal == 1) // Root = 0001b-> General Power Data
                {
                    signalStrengthSRQQIMsg = SRQMsg;
                    break;
                }
            }

            // The capability message is checked first, so a missing capability message gives FAIL
            // even when the SRQ exists.
            if (signalstrengthQIMsg != null)
            {
                QIMsgElement PowerTransrequirementhigh = GetQIdecodedElement(signalstrengthQIMsg.iMsgElements, MsgDecodedEnum.PowerTransmitterCapability_PotentialPower);
                // Both lookups run when Isnegpowcheck is set; the second replaces the Potential
                // Power element with the Negotiable Power element.
                if (Isnegpowcheck) PowerTransrequirementhigh = GetQIdecodedElement(signalstrengthQIMsg.iMsgElements, MsgDecodedEnum.PowerTransmitterCapability_NegotiablePower);
                if (signalStrengthSRQQIMsg != null)
                {
                    QIMsgElement Guarenteedpow = GetQIdecodedElement(signalStrengthSRQQIMsg.iMsgElements, MsgDecodedEnum.SRQ_GuaranteedPower);
                    // The ?. operators let a missing element count as a mismatch. The description
                    // below leaves the value of a missing element empty.
                    if (Guarenteedpow?.DecodedVal != PowerTransrequirementhigh?.DecodedVal)
                        testResult.UpdateTestResult(TestResult.Info);
                    else
                        testResult.UpdateTestResult(TestResult.PASS);

                    // The "0.#" format prints at most one decimal place, so 10 shows as "10" and
                    // 7.5 as "7.5". The label follows Isnegpowcheck.
                    testResult.UpdateTestDesc($"{(Isnegpowcheck ? "Guaranteed Power value = " + Guarenteedpow?.DecodedVal.ToString("0.#") + " and Negotiable Power value = " + PowerTransrequirementhigh?.DecodedVal.ToString("0.#") : "Guaranteed Power value = " + Guarenteedpow?.DecodedVal.ToString("0.#") + " and Potential Power value = " + PowerTransrequirementhigh?.DecodedVal.ToString("0.#"))}");

                    // The result points at the SRQ packet, not at the capability message.
                    CommonHelper.Map_TestResult_Index_Timing(testResult, signalStrengthSRQQIMsg.GlobalPktIndex, signalStrengthSRQQIMsg.dStartTime, signalStrengthSRQQIMsg.dStopTime);
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.FAIL);
                    testResult.UpdateTestDesc("Tester failed to send SRQ/GP data packet");
                }
            }
            else
            {
                testResult.UpdateTestResult(TestResult.FAIL);
                testResult.UpdateTestDesc("BSUT failed to send Power transmitter capability data packet");
            }

            return bretVal;
        }

        /// <summary>
        /// Checks that, between two load assertions, the control error messages include a run of at
        /// least 10 with values -1, 0 or +1. The two assertions' global packet indexes bound the
        /// search, and their start times bound the span reported on failure.
        /// </summary>
        public void ValidateCEbetweenLoad(QITestResult itestObj,List<QIMsg> qIMsgs, AssersionMsg asrLoad_1,AssersionMsg asrLoad_2)
        {
            List<QIMsg> lstQIMsgCEs = GetControlErrorMsgsFromphase(qIMsgs, asrLoad_1.GlobalPktIndex, asrLoad_2.GlobalPktIndex);
            // Requests a run of 10 with the allowed set {-1, 0, 1}. A null result and a shorter
            // list both end in FAIL below.
            List<QIMsg> lstmaxconseCE = GetMaxConsitiveCEVal(lstQIMsgCEs,10, new List<double> { -1, 0, 1 });
            if (lstmaxconseCE != null)
            {
                // A list of 10 or more entries passes, and the mapped span runs from the first
                // entry's start to the last entry's stop.
                if (lstmaxconseCE.Count >= 10)
                {
                    itestObj.UpdateTestDesc($"Sequence of Control Error packets with -1, 0, +1 sent between {asrLoad_1.MsgDesc} ~ {asrLoad_2.MsgDesc}");
                    itestObj.UpdateTestResult(TestResult.PASS);
                    CommonHelper.Map_TestResult_Index_Timing(itestObj, lstmaxconseCE.First().GlobalPktIndex, lstmaxconseCE.First().dStartTime, lstmaxconseCE.Last().dStopTime);
                }
                else
                {
                    itestObj.UpdateTestDesc($"Control Error packets with -1, 0, +1 count between load {asrLoad_1.MsgDesc} ~ {asrLoad_2.MsgDesc} is less than 10");
                    itestObj.UpdateTestResult(TestResult.FAIL);
                    // On failure, the result spans the two load assertions, from the first one's
                    // start to the second one's start.
                    CommonHelper.Map_TestResult_Index_Timing(itestObj, asrLoad_1.GlobalPktIndex, asrLoad_1.dStartTime, asrLoad_2.dStartTime);
                }
            }
            else
            {
                itestObj.UpdateTestDesc($"10 Control Error packets with -1, 0, +1 was not found between {asrLoad_1.MsgDesc} ~ {asrLoad_2.MsgDesc}");
                itestObj.UpdateTestResult(TestResult.FAIL);
                CommonHelper.Map_TestResult_Index_Timing(itestObj, asrLoad_1.GlobalPktIndex, asrLoad_1.dStartTime, asrLoad_2.dStartTime);
            }
        }


    }
}
